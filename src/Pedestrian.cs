/*
 * Drives one animated pedestrian character in Unity. It caches its renderer, animator and
 * rigidbody once, picks random materials, and switches between idle, emote, walk and sit
 * animations. It can also toggle ragdoll physics and colliders, and record and replay a pose over
 * its whole transform hierarchy. Many actions call init first, so they find their components even
 * if used before Awake has run. CopyPose must run before PastePose or forcePose, since pasting
 * reads the lists CopyPose fills and matches each transform by its lowercased name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Pedestrian : MonoBehaviour
{
    [Header("Public Members")]
    public List<Material> availableSkins;
    public List<Material> availableHair;

    [Header("Debug (ReadOnly)")]
    public SkinnedMeshRenderer myRenderer;
    public Animator myAnimator;
    public Rigidbody myRigidBody;
    /// <summary>
    /// Once true, init does nothing, so the component references found on the first call are kept
    /// for good.
    /// </summary>
    public bool initialised = false;
    /// <summary>
    /// Read only inside init, so it has to be set before Awake, for example in the inspector.
    /// </summary>
    public bool autoplayIdle = false;
    public bool isFemale = true;
    public bool isGangster = false;
    /// <summary>
    /// Set at random by Walk and WalkAway for gangsters, to match the alternate walk clip they
    /// choose. The plain walk leaves it unchanged.
    /// </summary>
    public bool doNotMoveWhileWalking = false;

    /// <summary>
    /// Four parallel lists: entry i in each describes the transform whose lowercased name is
    /// nameList[i], so they must always change together.
    /// </summary>
    public List<Vector3> positionList;
    public List<Quaternion> rotationList;
    public List<Vector3> scaleList;
    public List<string> nameList;
    /// <summary>
    /// If false, index stays 0, so every bone would receive the first recorded entry.
    /// </summary>
    bool useNames = true;

    bool inPastedPose = false;


    public void Awake()
    {
        init();
    }

    public void init()
    {
        if (!initialised)
        {
            this.initialised = true;

            this.myRenderer = this.GetComponentInChildren<SkinnedMeshRenderer>();
            this.myAnimator = this.GetComponentInChildren<Animator>();
            this.myRigidBody = this.GetComponentInChildren<Rigidbody>();
            // Idle calls init again, but initialised is already true, so it returns at once with
            // no recursion. The true argument gives a 0.1 second blend instead of 1 second.
            if (autoplayIdle)
            {
                this.Idle(true);
            }

            if (availableSkins.Count > 0)
            {
                this.RandomiseVisuals();
            }
        }
    }


    //---------------------------------------------

    public void disableCollision()
    {
        // Passing true includes colliders on inactive children, so they are switched too.
        Collider[] allCols = this.GetComponentsInChildren<Collider>(true);
        foreach (Collider c in allCols)
        {
            c.enabled = false;
        }
    }



    public void enableCollision()
    {
        Collider[] allCols = this.GetComponentsInChildren<Collider>(true);
        foreach (Collider c in allCols)
        {
            c.enabled = true;
        }
    }

    //---------------------------------------------

    public void doRagdoll()
    {
        this.init();
        // The animator is turned off so it stops overriding bone transforms and physics can move
        // the body. Only the first rigidbody GetComponentInChildren finds is changed.
        this.myAnimator.enabled = false;
        this.myRigidBody.useGravity = true;
        this.myRigidBody.isKinematic = false;
    }

    public void unRagdoll()
    {
        this.init();
        this.myAnimator.enabled = true;
        this.myRigidBody.useGravity = false;
        this.myRigidBody.isKinematic = true;
    }

    //---------------------------------------------


    public void RandomiseVisuals()
    {
        this.init();
        if (availableSkins.Count > 0)
        {
            if (availableHair.Count > 0)
            {
                // The int overload of Random.Range excludes its maximum, so a Count of 3 gives
                // index 0, 1 or 2. Slot 0 is the skin and slot 1 the hair.
                this.myRenderer.materials = new Material[] { availableSkins[Random.Range(0, availableSkins.Count)], availableHair[Random.Range(0, availableHair.Count)] };
            }
            else
            {
                this.myRenderer.materials = new Material[] { availableSkins[Random.Range(0, availableSkins.Count)] };
            }
        }
    }

    //---------------------------------------------
    public void cleanup()
    {
        this.init();
        // The animator and colliders are restored before the object is parked inactive, so a later
        // activation does not start ragdolled or collision-free.
        this.myAnimator.enabled = true;
        this.gameObject.SetActive(false);
        this.enableCollision();
    }

    public void forcePose(string poseName)
    {
        // The animator is disabled first, or it would overwrite the pasted transforms on its next
        // update. The stored pose is then pasted unmirrored.
        this.myAnimator.enabled = false;
        this.PastePose();
    }

    public void clearForcedPose()
    {
        this.myAnimator.enabled = true;
    }

    public void setNewParent(Transform inTransform)
    {
        Debug.Log("Setting parent: " + inTransform);

        this.transform.parent = inTransform;
        // Places the character 0.1 units above the new parent's origin with zero local rotation.
        this.transform.localPosition = Vector3.zero + (Vector3.up * 0.1f);

        this.transform.localEulerAngles = Vector3.zero;
    }

    public void sit()
    {
        this.init();
        // The animator is re-enabled first. Gangsters then have it disabled again by forcePose.
        this.clearForcedPose();
        if (this.isGangster)
        {
            forcePose("sitt");
        }
        else
        {
            this.myAnimator.CrossFadeInFixedTime("sitting", 0.1f);
            // Play switches to the state at once, after the cross-fade request.
            this.myAnimator.Play("sitting");
        }
        // Colliders go off so the seated body does not push against its seat.
        this.disableCollision();
    }

    public void hide()
    {
        this.init();
        this.gameObject.SetActive(false);
    }

    public void Idle(bool instant = false)
    {
        this.init();
        this.clearForcedPose();
        this.gameObject.SetActive(true);
        if (this.isGangster)
        {
            // Random.value above 0.5 picks each clip about half the time.
            this.myAnimator.CrossFadeInFixedTime(Random.value > 0.5f ? "idle_gangster" : "idle_gangster_alt", instant ? 0.1f : 1f);
        }
        else
        {
            this.myAnimator.CrossFadeInFixedTime(Random.value > 0.5f ? "idle1" : "idle2", instant ? 0.1f : 1f);
        }
    }

    public void Emote()
    {
        this.init();
        this.clearForcedPose();
        this.gameObject.SetActive(true);
        if (this.isGangster)
        {
            // Gangsters have no emote of their own here, so they reuse the idle clips.
            this.myAnimator.CrossFadeInFixedTime(Random.value > 0.5f ? "idle_gangster" : "idle_gangster_alt", 1f);
        }
        else
        {
            this.myAnimator.CrossFadeInFixedTime(Random.value > 0.5f ? "cheer" : "claphands", 1f);
        }
    }

    public void Walk()
    {
        this.init();
        this.clearForcedPose();
        this.gameObject.SetActive(true);
        if (this.isGangster)
        {
            this.doNotMoveWhileWalking = Random.value > 0.5f;
            this.myAnimator.CrossFadeInFixedTime(this.doNotMoveWhileWalking ? "walk_gangster_alt" : "walk_gangster", 0.01f);
        }
        else
        {
            this.myAnimator.CrossFadeInFixedTime("walk", 0.01f);
        }
    }

    public void WalkAway()
    {
        this.init();
        this.clearForcedPose();
        this.gameObject.SetActive(true);
        if (this.isGangster)
        {
            this.doNotMoveWhileWalking = Random.value > 0.5f;
            this.myAnimator.CrossFadeInFixedTime(this.doNotMoveWhileWalking ? "walk_gangster_alt" : "walk_gangster", 0.01f);
        }
        else
        {
            this.myAnimator.CrossFadeInFixedTime("walk", 0.01f);
        }
        // Resets to the parent's origin and turns 180 degrees about Y, facing the other way.
        this.transform.localPosition = Vector3.zero;
        this.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
    }

    [ContextMenu("CopyPose")]
    public void CopyPose()
    {
        // Fresh lists make a repeated copy replace the earlier pose instead of adding to it.
        this.positionList = new List<Vector3>();
        this.rotationList = new List<Quaternion>();
        this.scaleList = new List<Vector3>();
        this.nameList = new List<string>();

        Recurse(this.transform, true);
        Debug.Log("Added " + this.nameList.Count);
    }

    [ContextMenu("PastePose")]
    public void PastePose()
    {
        PastePoseX(false, false);
    }

    public void PastePoseX(bool l2r, bool r2l)
    {
        // l2r gives bones whose names start with "l" the values recorded for "r", and r2l the
        // reverse. With both flags, "larm" becomes "rarm" and then "larm" again, but it is still
        // marked mirrored.
        Recurse(this.transform, false, l2r, r2l);
        this.inPastedPose = true;
    }

    public void Recurse(Transform inTransform, bool isRecording, bool leftToRight = false, bool rightToLeft = false)
    {
        if (isRecording)
        {
            this.positionList.Add(inTransform.localPosition);
            this.rotationList.Add(inTransform.localRotation);
            this.scaleList.Add(inTransform.localScale);
            this.nameList.Add(inTransform.name.ToLowerInvariant());
        }
        else
        {
            string checkName = inTransform.name.ToLowerInvariant();
            bool mirrored = false;
            int index = 0;


            if (this.useNames)
            {
                string nameToCheck = checkName;
                if (leftToRight)
                {
                    // Substring(0, 1) needs a name at least one character long.
                    if (nameToCheck.Substring(0, 1) == "l")
                    {
                        // For example, "lhand" looks up "rhand", so the left bone takes the right
                        // bone's recorded values.
                        nameToCheck = 'r' + nameToCheck.Substring(1, nameToCheck.Length - 1);
                        Debug.Log("checkname from " + checkName + " to " + nameToCheck);
                        mirrored = true;
                    }
                }
                if (rightToLeft)
                {
                    if (nameToCheck.Substring(0, 1) == "r")
                    {
                        nameToCheck = 'l' + nameToCheck.Substring(1, nameToCheck.Length - 1);
                        Debug.Log("checkname from " + checkName + " to " + nameToCheck);
                        mirrored = true;
                    }
                }
                // IndexOf gives -1 when no recorded name matches.
                index = this.nameList.IndexOf(nameToCheck);
            }

            // An unmatched bone keeps its current transform, and its children are still visited
            // below.
            if (index < 0 || index >= this.nameList.Count)
            {
                Debug.Log("Index out of range on " + inTransform.name);
            }
            else
            {
                inTransform.localPosition = this.positionList[index];
                inTransform.localRotation = this.rotationList[index];
                inTransform.localScale = this.scaleList[index];
                if (mirrored && this.nameList.Contains(checkName))
                {
                    // Once its mirror has been applied, the entry stored under this bone's own
                    // name is dropped, so the lists shrink during a mirrored paste; a later
                    // mirrored paste finds it gone and drops nothing. Later bones still find
                    // their entries because lookups go by name, never by position.
                    index = this.nameList.IndexOf(checkName);
                    this.positionList.RemoveAt(index);
                    this.rotationList.RemoveAt(index);
                    this.scaleList.RemoveAt(index);
                    this.nameList.RemoveAt(index);
                }

                if(leftToRight || rightToLeft)
                {
                    if (mirrored)
                    {
                        // Reflects across the local YZ plane: x of the position is negated, and
                        // the quaternion keeps x and w while negating y and z.
                        inTransform.localPosition = new Vector3(inTransform.localPosition.x * -1f, inTransform.localPosition.y, inTransform.localPosition.z);
                        Quaternion localRotationX = inTransform.localRotation;
                        localRotationX.y *= -1f;
                        localRotationX.z *= -1f;
                        inTransform.localRotation = localRotationX;
                    }
                }
            }
        }

        // Enumerating a Transform yields its direct children. This gives a depth-first,
        // parent-before-child walk, the same order CopyPose records in.
        foreach (Transform child in inTransform)
        {
            Recurse(child, isRecording, leftToRight, rightToLeft);
        }
    }
}
