// Does the engine's part and no more: builds a pedestrian as its prefab would, calls Awake, then runs
// each job once and prints what it changed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Run compares each new Snapshot with the one kept in last and prints only the entries whose text
// changed. Each printout therefore shows what one job did. Order matters: CopyPose comes before
// MoveHands and PastePose. It comes again after the left hand is posed, so that the copy holds
// that pose before the last PastePoseX.
Pedestrian pedestrian = Rig.Build();
pedestrian.autoplayIdle = true;
// These are fetched once, while the pedestrian is active. The stub's GetComponentInChildren passes
// over inactive objects, so it would find nothing after hide. Snapshot reads these held references
// instead.
Animator animator = pedestrian.GetComponentInChildren<Animator>();
Rigidbody rigidbody = pedestrian.GetComponentInChildren<Rigidbody>();
SkinnedMeshRenderer renderer = pedestrian.GetComponentInChildren<SkinnedMeshRenderer>();
Transform lhand = Rig.Find(pedestrian, "lhand"), rhand = Rig.Find(pedestrian, "rhand");
Dictionary<string, string> last = Snapshot();

Run("start (Awake)", pedestrian.Awake);
Run("RandomiseVisuals", pedestrian.RandomiseVisuals);
Run("disableCollision", pedestrian.disableCollision);
Run("enableCollision", pedestrian.enableCollision);
Run("doRagdoll", pedestrian.doRagdoll);
Run("unRagdoll", pedestrian.unRagdoll);
Run("Idle", () => pedestrian.Idle());
Run("Emote", pedestrian.Emote);
Run("Walk", pedestrian.Walk);
Run("WalkAway", pedestrian.WalkAway);
Run("sit", pedestrian.sit);
Run("hide", pedestrian.hide);
Run("cleanup", pedestrian.cleanup);
Run("setNewParent", () => pedestrian.setNewParent(new GameObject("bench").transform));
Run("pose the hands", () => { Pose(lhand, -0.2f, 0f); Pose(rhand, 0.3f, 90f); });
Run("CopyPose", pedestrian.CopyPose);
Run("move the hands", MoveHands);
Run("PastePose", pedestrian.PastePose);
Run("move the hands", MoveHands);
Run("sit as a gangster", () => { pedestrian.isGangster = true; pedestrian.sit(); });
Run("PastePoseX left from right", () => pedestrian.PastePoseX(true, false));
Run("pose the left hand", () => Pose(lhand, -0.4f, 45f));
Run("CopyPose", pedestrian.CopyPose);
Run("PastePoseX right from left", () => pedestrian.PastePoseX(false, true));

void MoveHands()
{
    Pose(lhand, 0f, 0f);
    Pose(rhand, 0f, 0f);
}

// For example, Pose(rhand, 0.3f, 90f) gives localPosition (0.30, 0.50, 0.00). With half-angles of
// 10° and 45°, it gives localRotation (0.12, 0.70, -0.12, 0.70).
void Pose(Transform bone, float x, float turn)
{
    bone.localPosition = new Vector3(x, 0.5f, 0f);
    bone.localEulerAngles = new Vector3(20f, turn, 0f);
}

void Run(string job, Action action)
{
    Console.WriteLine("== " + job);
    action();
    Dictionary<string, string> now = Snapshot();
    // last[entry.Key] needs every key of the new snapshot to be in the old one. Bones are keyed by
    // name, so a newly named bone below the pedestrian would make this lookup throw.
    List<KeyValuePair<string, string>> changed = now.Where(entry => last[entry.Key] != entry.Value).ToList();
    foreach (KeyValuePair<string, string> entry in changed)
    {
        Console.WriteLine($"   {entry.Key}: {last[entry.Key]} -> {entry.Value}");
    }
    if (changed.Count == 0)
    {
        Console.WriteLine("   nothing changed");
    }
    // From here the next job is compared with this one, not with the start.
    last = now;
}

Dictionary<string, string> Snapshot()
{
    Dictionary<string, string> state = new Dictionary<string, string>
    {
        ["found"] = $"renderer on {pedestrian.myRenderer}, animator on {pedestrian.myAnimator}, rigidbody on {pedestrian.myRigidBody}",
        ["active"] = pedestrian.gameObject.activeSelf.ToString(),
        ["animator"] = $"{animator.state ?? "none"} blending {animator.blendTime}s, enabled {animator.enabled}",
        ["materials"] = string.Join(", ", renderer.materials.Select(m => m.name)),
        ["colliders enabled"] = string.Join(", ", pedestrian.GetComponentsInChildren<Collider>(true).Select(c => c.enabled)),
        ["rigidbody"] = $"gravity {rigidbody.useGravity}, kinematic {rigidbody.isKinematic}",
    };
    foreach (Transform t in pedestrian.GetComponentsInChildren<Transform>(true))
    {
        // Names are keys, so two bones with one name would share an entry, and the later one wins.
        // A new parent such as the bench sits above the pedestrian, so it shows only in the
        // "under" text.
        state[t.name] = $"under {t.parent?.name ?? "nothing"} at {t.localPosition} turned {t.localRotation}";
    }
    return state;
}
