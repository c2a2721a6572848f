// Stand-in for the Unity engine, not the engine: box colliders and the point cast that the scripts make.
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        // The box of an enabled collider of an active object: its size, scaled by localScale and turned by eulerAngles.z about the object's position.
        struct Box
        {
            internal BoxCollider2D itsCollider;
            internal float itsX, itsY, itsZ, itsCos, itsSin, itsHalfWidth, itsHalfHeight;
        }

        static Box[] itsBoxes = new Box[0];
        static long itsBoxFrame = -1;

        // With a zero direction: the collider that holds the point, the one nearest the camera (lowest z) where several do.
        // As in Unity, the colliders are synced with their transforms once a frame.
        public static RaycastHit2D Raycast(Vector2 theOrigin, Vector2 theDirection)
        {
            if (itsBoxFrame != Player.itsFrame) {
                itsBoxFrame = Player.itsFrame;
                itsBoxes = Player.itsColliders.Where(theCollider => theCollider.enabled && theCollider.gameObject.activeInHierarchy).Select(theCollider => {
                    Transform theTransform = theCollider.transform;
                    Vector3 theCenter = theTransform.position;
                    return new Box { itsCollider = theCollider, itsX = theCenter.x, itsY = theCenter.y, itsZ = theCenter.z, itsCos = theTransform.itsCos, itsSin = theTransform.itsSin,
                        itsHalfWidth = theCollider.size.x * theTransform.localScale.x * 0.5f, itsHalfHeight = theCollider.size.y * theTransform.localScale.y * 0.5f };
                }).OrderBy(theBox => theBox.itsZ).ToArray();
            }
            RaycastHit2D theHit = new RaycastHit2D();
            for (int i0 = 0; i0 < itsBoxes.Length; ++i0) {
                ref Box theBox = ref itsBoxes[i0];
                float theX = theOrigin.x - theBox.itsX;
                float theY = theOrigin.y - theBox.itsY;
                if (Mathf.Abs(theX * theBox.itsCos + theY * theBox.itsSin) <= theBox.itsHalfWidth && Mathf.Abs(theY * theBox.itsCos - theX * theBox.itsSin) <= theBox.itsHalfHeight) {
                    theHit.collider = theBox.itsCollider;
                    break;
                }
            }
            return theHit;
        }
    }
}
