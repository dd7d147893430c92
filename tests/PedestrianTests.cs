// Each test builds a pedestrian with the example's rig, as its prefab would, calls Awake as the
// engine does, then runs a job through Pedestrian itself.
using System.Linq;
using UnityEngine;
using Xunit;

public class PedestrianTests
{
    /// <summary>
    /// Calls Awake without setting autoplayIdle, leaving that field as Pedestrian declares it.
    /// </summary>
    static Pedestrian Started(int skins = 2, int hair = 2)
    {
        Pedestrian pedestrian = Rig.Build(skins, hair);
        pedestrian.Awake();
        return pedestrian;
    }

    /// <summary>
    /// includeInactive is true, so a hidden pedestrian's colliders still count. Rig gives three, on
    /// the root, spine and left hand, read parent-first; the right hand has none.
    /// </summary>
    static bool[] Colliders(Pedestrian pedestrian) => pedestrian.GetComponentsInChildren<Collider>(true).Select(c => c.enabled).ToArray();

    [Fact]
    public void Awake_FindsItsParts_IdlesAtOnce_AndDressesOnlyWithSkins()
    {
        Pedestrian pedestrian = Rig.Build();
        pedestrian.autoplayIdle = true;
        pedestrian.Awake();
        Assert.Equal("body", pedestrian.myRenderer.name);
        Assert.NotNull(pedestrian.myRigidBody);
        Assert.Contains(pedestrian.myAnimator.state, new[] { "idle1", "idle2" });
        // This is the 0.1 s blend of Idle(true) in the Idle test, not the 1 s of a plain Idle.
        Assert.Equal(0.1f, pedestrian.myAnimator.blendTime);
        Assert.Equal(2, pedestrian.myRenderer.materials.Length);

        // With no skins, Awake must leave the renderer's own array in place. Assert.Same passes
        // only because the stub returns the very array set.
        Pedestrian plain = Rig.Build(skins: 0);
        Material[] own = { new Material() };
        plain.GetComponentInChildren<SkinnedMeshRenderer>().materials = own;
        plain.Awake();
        Assert.Same(own, plain.myRenderer.materials);
    }

    [Fact]
    public void RandomiseVisuals_PutsSkinThenHair_EachFromItsWholeList_OrSkinAlone()
    {
        Pedestrian pedestrian = Started();
        // Forty rounds over two choices per list: the chance of missing one of them is 2 × 0.5^40,
        // about 1.8 × 10^-12. Comparing as sets then checks that every listed material can be
        // drawn and no other.
        Material[][] picks = Enumerable.Range(0, 40).Select(_ => { pedestrian.RandomiseVisuals(); return pedestrian.myRenderer.materials; }).ToArray();
        Assert.Equal(pedestrian.availableSkins.ToHashSet(), picks.Select(p => p[0]).ToHashSet());
        Assert.Equal(pedestrian.availableHair.ToHashSet(), picks.Select(p => p[1]).ToHashSet());

        Pedestrian bald = Started(hair: 0);
        // With no hair, the renderer holds exactly one material, taken from the skins.
        Assert.Contains(Assert.Single(bald.myRenderer.materials), bald.availableSkins);
    }

    [Fact]
    public void Collision_TurnsEveryColliderOffThenOn()
    {
        Pedestrian pedestrian = Started();
        pedestrian.disableCollision();
        Assert.Equal(new[] { false, false, false }, Colliders(pedestrian));
        pedestrian.enableCollision();
        Assert.Equal(new[] { true, true, true }, Colliders(pedestrian));
    }

    [Fact]
    public void Ragdoll_AndBack()
    {
        Pedestrian pedestrian = Started();
        pedestrian.doRagdoll();
        // unRagdoll gives back the state Rig built: kinematic, gravity off, animator on.
        Assert.Equal((false, true, false), (pedestrian.myAnimator.enabled, pedestrian.myRigidBody.useGravity, pedestrian.myRigidBody.isKinematic));
        pedestrian.unRagdoll();
        Assert.Equal((true, false, true), (pedestrian.myAnimator.enabled, pedestrian.myRigidBody.useGravity, pedestrian.myRigidBody.isKinematic));
    }

    [Fact]
    public void Idle_BlendsOneSecondUnlessInstant_AndGangstersIdleTheirWay()
    {
        Pedestrian pedestrian = Started();
        pedestrian.Idle();
        Assert.Contains(pedestrian.myAnimator.state, new[] { "idle1", "idle2" });
        Assert.Equal(1f, pedestrian.myAnimator.blendTime);
        pedestrian.Idle(true);
        Assert.Equal(0.1f, pedestrian.myAnimator.blendTime);
        pedestrian.isGangster = true;
        pedestrian.Idle();
        Assert.Contains(pedestrian.myAnimator.state, new[] { "idle_gangster", "idle_gangster_alt" });
    }

    [Fact]
    public void Emote_ShowsThePedestrianCheeringOrClapping()
    {
        Pedestrian pedestrian = Started();
        // Hiding and ragdolling first shows that Emote reactivates the object and turns the
        // animator back on.
        pedestrian.hide();
        pedestrian.doRagdoll();
        pedestrian.Emote();
        Assert.True(pedestrian.gameObject.activeSelf && pedestrian.myAnimator.enabled);
        Assert.Contains(pedestrian.myAnimator.state, new[] { "cheer", "claphands" });
    }

    [Fact]
    public void Walk_Plainly_OrAsAGangsterThatStandsStillExactlyOnTheAltClip()
    {
        Pedestrian pedestrian = Started();
        pedestrian.Walk();
        Assert.Equal("walk", pedestrian.myAnimator.state);
        pedestrian.isGangster = true;
        // Repeated because the clip is drawn at random. Each draw must set doNotMoveWhileWalking
        // exactly when walk_gangster_alt is chosen.
        for (int i = 0; i < 20; i++)
        {
            pedestrian.Walk();
            Assert.Contains(pedestrian.myAnimator.state, new[] { "walk_gangster", "walk_gangster_alt" });
            Assert.Equal(pedestrian.myAnimator.state == "walk_gangster_alt", pedestrian.doNotMoveWhileWalking);
        }
    }

    [Fact]
    public void WalkAway_WalksFromTheParentOriginTurnedAround()
    {
        Pedestrian pedestrian = Started();
        pedestrian.setNewParent(new GameObject("bench").transform);
        pedestrian.WalkAway();
        Assert.Equal("walk", pedestrian.myAnimator.state);
        // setNewParent first left it at (0, 0.1, 0), so zero here shows that WalkAway moved it.
        Assert.Equal(Vector3.zero, pedestrian.transform.localPosition);
        // A half turn about y is (0, sin 90°, 0, cos 90°) = (0, 1, 0, 0). Only y is compared, to
        // five decimals.
        Assert.Equal(1f, pedestrian.transform.localRotation.y, 5);
    }

    [Fact]
    public void Sit_PlaysSitting_OrAsAGangsterTakesTheCopiedPose_WithCollisionsOff()
    {
        Pedestrian pedestrian = Started();
        pedestrian.sit();
        Assert.Equal("sitting", pedestrian.myAnimator.state);
        Assert.All(Colliders(pedestrian), Assert.False);

        Pedestrian gangster = Started();
        gangster.isGangster = true;
        Transform lhand = Rig.Find(gangster, "lhand");
        // The hand is copied at up, then moved to zero and the pedestrian hidden. Finding it at up
        // after sit shows that sit pasted the copy with the animator off.
        lhand.localPosition = Vector3.up;
        gangster.CopyPose();
        lhand.localPosition = Vector3.zero;
        gangster.hide();
        gangster.sit();
        Assert.Equal(Vector3.up, lhand.localPosition);
        Assert.False(gangster.myAnimator.enabled);
        Assert.All(Colliders(gangster), Assert.False);
    }

    [Fact]
    public void Hide_AndCleanup_PutThePedestrianAway()
    {
        Pedestrian pedestrian = Started();
        pedestrian.hide();
        Assert.False(pedestrian.gameObject.activeSelf);
        // These are set up before cleanup, so the checks below show it restoring the animator and
        // colliders while the object stays inactive.
        pedestrian.Idle();
        pedestrian.doRagdoll();
        pedestrian.disableCollision();
        pedestrian.cleanup();
        Assert.False(pedestrian.gameObject.activeSelf);
        Assert.True(pedestrian.myAnimator.enabled);
        Assert.All(Colliders(pedestrian), Assert.True);
    }

    [Fact]
    public void SetNewParent_PlacesItJustAboveTheParentUnturned()
    {
        Pedestrian pedestrian = Started();
        Transform bench = new GameObject("bench").transform;
        // Turned 90° about y first, so the identity rotation below shows setNewParent resetting
        // the turn.
        pedestrian.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        pedestrian.setNewParent(bench);
        Assert.Same(bench, pedestrian.transform.parent);
        Assert.Equal(Vector3.up * 0.1f, pedestrian.transform.localPosition);
        Assert.Equal(new Quaternion(0f, 0f, 0f, 1f), pedestrian.transform.localRotation);
    }

    [Fact]
    public void PastePose_GivesBackTheCopiedBones_AndLeavesABoneMissingFromTheCopy()
    {
        Pedestrian pedestrian = Started();
        Transform spine = Rig.Find(pedestrian, "spine");
        Quaternion bent = new Quaternion(0.1f, 0.2f, 0.3f, 0.9f);
        (spine.localPosition, spine.localRotation, spine.localScale) = (Vector3.up, bent, Vector3.up);
        pedestrian.CopyPose();
        (spine.localPosition, spine.localRotation, spine.localScale) = (Vector3.zero, default, Vector3.zero);
        // tail is made after the copy and has no entry in it, so PastePose must leave it at up.
        Transform tail = Rig.Bone("tail", spine);
        tail.localPosition = Vector3.up;
        pedestrian.PastePose();
        Assert.Equal((Vector3.up, bent, Vector3.up), (spine.localPosition, spine.localRotation, spine.localScale));
        Assert.Equal(Vector3.up, tail.localPosition);
    }

    [Theory]
    [InlineData(true, false, "lhand", "rhand")]
    [InlineData(false, true, "rhand", "lhand")]
    public void PastePoseX_MirrorsOneSideOntoTheOther(bool leftToRight, bool rightToLeft, string takes, string gives)
    {
        Pedestrian pedestrian = Started();
        Transform taker = Rig.Find(pedestrian, takes), giver = Rig.Find(pedestrian, gives);
        (giver.localPosition, giver.localRotation) = (new Vector3(0.1f, 0.5f, 0.2f), new Quaternion(0.1f, 0.2f, 0.3f, 0.9f));
        pedestrian.CopyPose();
        // Pasted twice, so the checks also hold after repeating the same paste.
        pedestrian.PastePoseX(leftToRight, rightToLeft);
        pedestrian.PastePoseX(leftToRight, rightToLeft);
        // The taker gets the giver's pose mirrored across x: (0.1, 0.5, 0.2) becomes (-0.1, 0.5,
        // 0.2), and y and z of the rotation change sign. The giver keeps its own values.
        Assert.Equal((new Vector3(-0.1f, 0.5f, 0.2f), new Quaternion(0.1f, -0.2f, -0.3f, 0.9f)), (taker.localPosition, taker.localRotation));
        Assert.Equal((new Vector3(0.1f, 0.5f, 0.2f), new Quaternion(0.1f, 0.2f, 0.3f, 0.9f)), (giver.localPosition, giver.localRotation));
    }
}
