// Builds a pedestrian as its prefab would and fills its skins and hair as the inspector would. The
// caller sets any other inspector field, then calls Awake as the engine does.
using System.Linq;
using UnityEngine;

public static class Rig
{
    public static Pedestrian Build(int skins = 2, int hair = 2)
    {
        GameObject root = new GameObject("pedestrian");
        Bone("body", root.transform).gameObject.AddComponent<SkinnedMeshRenderer>();
        root.AddComponent<Animator>();
        root.AddComponent<Rigidbody>().isKinematic = true;
        root.AddComponent<Collider>();
        Transform spine = Bone("spine", Bone("hips", root.transform));
        spine.gameObject.AddComponent<Collider>();
        Bone("lhand", spine).gameObject.AddComponent<Collider>();
        Bone("rhand", spine);

        Pedestrian pedestrian = root.AddComponent<Pedestrian>();
        pedestrian.availableSkins = Enumerable.Range(0, skins).Select(i => new Material { name = "skin" + i }).ToList();
        pedestrian.availableHair = Enumerable.Range(0, hair).Select(i => new Material { name = "hair" + i }).ToList();
        return pedestrian;
    }

    public static Transform Bone(string name, Transform parent)
    {
        Transform bone = new GameObject(name).transform;
        bone.parent = parent;
        return bone;
    }

    public static Transform Find(Component root, string name) => root.GetComponentsInChildren<Transform>(true).First(t => t.name == name);
}
