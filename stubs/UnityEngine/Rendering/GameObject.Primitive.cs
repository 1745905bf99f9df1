// Stand-in for UnityEngine's GameObject.CreatePrimitive: a Quad with its mesh, renderer and collider.
namespace UnityEngine
{
    public partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Only Quad is built here; Unity also builds Cube, Sphere, Capsule, Cylinder and
            // Plane.
            if (type != PrimitiveType.Quad) throw new System.NotSupportedException("CreatePrimitive(" + type + ") is not in the stand-in");
            var go = new GameObject("Quad");
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Quad;
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.DefaultMaterial;
            go.AddComponent<MeshCollider>();
            return go;
        }
    }
}
