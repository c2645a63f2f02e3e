namespace MelroNex {
    using UnityEngine;

    [ExecuteInEditMode]
    public class PhysicalBoneCollider : MonoBehaviour {
        public enum ColliderTypes {
            Sphere,   //球体
            Capsule,  //胶囊体
            Box,
            Terrain
        }

        [HideInInspector] public Collider collider;                      //碰撞体
        [HideInInspector] public PhysicMaterial material;                //碰撞体材料
        [HideInInspector] public ColliderTypes colliderType;             //碰撞体类型
        [HideInInspector] public Vector3 Offset;                         //碰撞体偏移量
        [HideInInspector] public Vector3 position;                       //碰撞体中心的世界坐标
        private Quaternion rotation = Quaternion.identity;               //碰撞体轴向，与拥有碰撞器的物体的rotation同步
        [HideInInspector] public float radius = 0.1f;                    //碰撞体半径
        [HideInInspector] public float length = 1f;                      //胶囊体高度
        [HideInInspector] public float maxLength;                        //包围盒最大长度
        [HideInInspector] public Vector3 size;                           //包围盒大小
        [HideInInspector] public Vector3 halfSize;                       //包围盒的一半大小，为碰撞时计算方便
        [HideInInspector] public float PERadius = 0f;                    //碰撞体包围半径，用于上层粗略确定碰撞范围

        private Vector3 scale;
        private Vector3 prevPosition;
        private Quaternion prevRotation;
        private Vector3 prevScale;


        private SphereCollider sphCollider;
        private CapsuleCollider capCollider;
        [HideInInspector] public TerrainCollider terCollider;
        [HideInInspector] public BoxCollider boxCollider;
        private Mesh gizmosMesh;


        /// <summary>
        /// Only the four listed collider types are accepted; any other type disables this component
        /// and throws, so a wrong setup fails loudly instead of colliding silently.
        /// </summary>
        private void Start() {
            collider = this.GetComponent<Collider>();
            if (collider == null) return;
            material = collider.material;

            if (collider.GetType() == typeof(SphereCollider)) {
                colliderType = ColliderTypes.Sphere;

                sphCollider = (SphereCollider)collider;
                radius = sphCollider.radius;
                Offset = sphCollider.center;


            } else if (collider.GetType() == typeof(CapsuleCollider)) {
                colliderType = ColliderTypes.Capsule;

                capCollider = (CapsuleCollider)collider;
                radius = capCollider.radius;
                Offset = capCollider.center;
                // AssetDatabase is editor-only, so the gizmo meshes are only loaded in the editor.
#if UNITY_EDITOR
                gizmosMesh = (Mesh)UnityEditor.AssetDatabase.LoadAssetAtPath("Assets/PhysicalBone/Editor/CylinderMesh.fbx", typeof(Mesh));
#endif

            } else if (collider.GetType() == typeof(TerrainCollider)) {
                colliderType = ColliderTypes.Terrain;

                terCollider = (TerrainCollider)collider;

            } else if (collider.GetType() == typeof(BoxCollider)) {
                colliderType = ColliderTypes.Box;

                boxCollider = (BoxCollider)collider;
#if UNITY_EDITOR
                gizmosMesh = (Mesh)UnityEditor.AssetDatabase.LoadAssetAtPath("Assets/PhysicalBone/Editor/CubeMesh.fbx", typeof(Mesh));
#endif
            } else {
                enabled = false;
                throw new UnityException("The bone collider just can use SphereCollider, CapsuleCollider, BoxCollider and TerrainCollider :" + gameObject.name);
            }


        }

        /// <summary>
        /// Must run before bones are solved each frame; the manager calls it for global colliders,
        /// and in edit mode the gizmo drawing calls it.
        /// </summary>
        public void DoUpdate() {
            if (enabled && collider != null) {
                // Absolute values keep radii and lengths positive when an axis is mirrored with a
                // negative scale.
                scale = collider.transform.lossyScale;
                scale.x = Mathf.Abs(scale.x);
                scale.y = Mathf.Abs(scale.y);
                scale.z = Mathf.Abs(scale.z);
                if (collider.GetType() == typeof(CapsuleCollider)) {
                    colliderType = ColliderTypes.Capsule;
                    this.capCollider = (CapsuleCollider)this.collider;
                    this.Offset = this.capCollider.center;
                    // The center is scaled per axis before TransformDirection, which only rotates,
                    // so a center of (0,1,0) under scale (1,2,1) lands 2 units up.
                    this.Offset.x *= this.collider.transform.lossyScale.x;
                    this.Offset.y *= this.collider.transform.lossyScale.y;
                    this.Offset.z *= this.collider.transform.lossyScale.z;
                    radius = capCollider.radius;
                    length = capCollider.height;

                    prevPosition = position;
                    position = collider.transform.position + collider.transform.TransformDirection(Offset);
                    switch (capCollider.direction) {
                        case 0:
                            rotation = Quaternion.LookRotation(Vector3.right);
                            // A capsule's radius follows the larger of the two cross-axis scales,
                            // the same rule Unity uses, so a non-uniform scale never shrinks it.
                            radius *= Mathf.Max(scale.y, scale.z);
                            // The length kept here is the straight segment between the two end
                            // spheres: height 2 and radius 0.5 give 2 - 1 = 1.
                            length = length * scale.x - radius * 2;

                            break;
                        case 1:
                            rotation = Quaternion.LookRotation(Vector3.up);
                            radius *= Mathf.Max(scale.x, scale.z);
                            length = length * scale.y - radius * 2;
                            break;
                        case 2:
                            rotation = Quaternion.LookRotation(Vector3.forward);
                            radius *= Mathf.Max(scale.y, scale.x);
                            length = length * scale.z - radius * 2;
                            break;
                        default:
                            rotation = Quaternion.identity;
                            break;
                    }
                    // A capsule that is shorter than its diameter becomes a sphere, with a segment
                    // length of zero.
                    length = length < 0 ? 0f : length;

                    // The local axis choice is composed with the object's rotation, so the capsule
                    // axis is the local forward of this rotation.
                    rotation = collider.transform.rotation * rotation;

                    // A coarse bounding radius for broad-phase checks; it covers the whole segment
                    // because it is at least half its length plus the radius.
                    PERadius = length + radius;
                } else if (collider.GetType() == typeof(SphereCollider)) {
                    this.colliderType = ColliderTypes.Sphere;

                    this.sphCollider = (SphereCollider)this.collider;
                    this.Offset = this.sphCollider.center;
                    this.Offset.x *= this.collider.transform.lossyScale.x;
                    this.Offset.y *= this.collider.transform.lossyScale.y;
                    this.Offset.z *= this.collider.transform.lossyScale.z;
                    radius = sphCollider.radius * Mathf.Max(scale.x, scale.y, scale.z);

                    prevPosition = position;
                    position = collider.transform.position + collider.transform.TransformDirection(Offset);

                    PERadius = radius;

                } else if (collider.GetType() == typeof(BoxCollider)) {
                    colliderType = ColliderTypes.Box;
                    this.boxCollider = (BoxCollider)this.collider;
                    this.Offset = this.boxCollider.center;
                    this.Offset.x *= this.collider.transform.lossyScale.x;
                    this.Offset.y *= this.collider.transform.lossyScale.y;
                    this.Offset.z *= this.collider.transform.lossyScale.z;
                    size = this.boxCollider.size;
                    size.x *= this.collider.transform.lossyScale.x;
                    size.y *= this.collider.transform.lossyScale.y;
                    size.z *= this.collider.transform.lossyScale.z;
                    halfSize = size / 2;
                    // Half the box diagonal: a 2x2x1 box gives sqrt(9)/2 = 1.5.
                    maxLength = Mathf.Sqrt(size.x * size.x + size.y * size.y + size.z * size.z) / 2;
                    prevPosition = position;
                    position = collider.transform.position + collider.transform.TransformDirection(Offset);
                    rotation = collider.transform.rotation;

                    PERadius = halfSize.magnitude;
                } else if (collider.GetType() == typeof(TerrainCollider)) {
                    colliderType = ColliderTypes.Terrain;

                    terCollider = (TerrainCollider)collider;
                    // Terrain uses its origin corner, and its bounding radius is the whole terrain
                    // diagonal, so the broad phase always passes near a terrain.
                    position = collider.transform.position;

                    PERadius = terCollider.terrainData.size.magnitude;
                }
                prevRotation = collider.transform.rotation;
                prevScale = collider.transform.lossyScale;
            }
        }

        public Quaternion GetCylinderAxisRotation() {
            return rotation;
        }

        /// <summary>
        /// Maps a world point into the collider's local frame, ignoring scale; transform() is its
        /// inverse.
        /// </summary>
        public Vector3 transformInverse(Vector3 point) {
            return Quaternion.Inverse(this.rotation) * (point - this.collider.transform.position - this.collider.transform.TransformDirection(this.Offset));
        }

        public Vector3 transform(Vector3 point) {
            return this.rotation * point + this.collider.transform.position + this.collider.transform.TransformDirection(this.Offset);
        }



        private void OnDrawGizmos() {
            if (collider == null) return;
            // Outside play mode nothing else updates the shape, so it is refreshed here to keep
            // the wire shapes following edits.
            if (!Application.isPlaying) {
#if UNITY_EDITOR
                if (gizmosMesh == null) {
                    if (collider.GetType() == typeof(CapsuleCollider)) {
                        gizmosMesh = (Mesh)UnityEditor.AssetDatabase.LoadAssetAtPath("Assets/PhysicalBone/Editor/CylinderMesh.fbx", typeof(Mesh));
                    } else if (collider.GetType() == typeof(BoxCollider)) {
                        gizmosMesh = (Mesh)UnityEditor.AssetDatabase.LoadAssetAtPath("Assets/PhysicalBone/Editor/CubeMesh.fbx", typeof(Mesh));
                    }
                }
#endif
                DoUpdate();
            }
            Gizmos.color = Color.blue;



            if (collider.GetType() == typeof(SphereCollider)) {
                Gizmos.DrawWireSphere(position, radius);
            } else if (collider.GetType() == typeof(CapsuleCollider)) {
                // The cylinder mesh is placed at one end and stretched along local z by the
                // segment length, with a sphere capping each end.
                Vector3 axis = (rotation * (Vector3.forward)).normalized * length;
                Gizmos.DrawWireMesh(gizmosMesh, position - axis / 2, rotation, new Vector3(radius, radius, length));
                Gizmos.DrawWireSphere(position + axis / 2, radius);             //draw button sphere
                Gizmos.DrawWireSphere(position - axis / 2, radius);             //draw top sphere
            }



            else if (collider.GetType() == typeof(BoxCollider)) {
                Gizmos.DrawWireMesh(gizmosMesh, position, rotation, size);

            }
        }


    }
}
