namespace MelroNex {
    using UnityEngine;
#if UNITY_EDITOR
    using UnityEditor;
#endif
    [ExecuteInEditMode]
    public class PhysicalBoneWindZone : MonoBehaviour {
        public WindZone windZone;
        public bool useUnityWindZone = true;                //决定是否从WindZone组件中获取数值
        public WindZoneMode windMode = WindZoneMode.Directional;
        public float windMain = 1;                          //风的力度
        public float windTurbulence = 1;                    //风的紊乱度
        public float windPulseFrequency = 0.5f;             //风的最大脉冲
        public float windPulseMagnitude = 0.01f;            //风的变化量（幅度）
        public float radius = 20;                           //球形风模式下的半径

        private float prevRand1 = 0;
        private float prevRand2 = 0;
        private float rand1 = 0f;
        private float rand2 = 0f;
        private float windForce = 0f;       //用以输出的cache变量
        private float forceTime1 = 1f;      //解算频率1——控制最大力度
        private float forceTimer1 = 0f;
        private float forceTime2 = 0.1f;    //解算频率2——控制风的脉冲变化
        private float forceTimer2 = 0f;
        private Vector3 meshScale = new Vector3(70, 70, 70);

        private Mesh gizmosMesh;

        private void Start() {
#if UNITY_EDITOR
            gizmosMesh = (Mesh)UnityEditor.AssetDatabase.LoadAssetAtPath("Assets/PhysicalBone/Editor/ArrowMesh.fbx", typeof(Mesh));
#endif
            windZone = gameObject.GetComponent<WindZone>();
            if (windZone == null) {
                // When no WindZone is present, the fields set on this component are used instead.
                useUnityWindZone = false;
            }
            rand1 = Random.Range(0f, 0.8f);
            rand2 = Random.Range(0f, 1f);
        }

        private void Update() {

            // Copying every frame keeps the values in step with live edits to the WindZone.
            if (useUnityWindZone && windZone != null) {
                windMode = windZone.mode;
                windMain = windZone.windMain;
                windTurbulence = windZone.windTurbulence;
                windPulseFrequency = windZone.windPulseFrequency;
                windPulseMagnitude = windZone.windPulseMagnitude;
                radius = windZone.radius;
            }
            float rand1 = 0f;
            float rand2 = 0f;
            forceTimer1 += Time.deltaTime;
            forceTimer2 += Time.deltaTime;
            // The main strength eases toward a new random target once a second; the 0.2 floor
            // keeps the strength between 0.2 and 1.0.
            if (forceTimer1 < forceTime1) {
                rand1 = Mathf.Lerp(prevRand1, this.rand1, forceTimer1 / forceTime1) + 0.2f;
            } else {
                rand1 = this.rand1 + 0.2f;
                prevRand1 = this.rand1;
                this.rand1 = Random.Range(0f, 0.8f);
                forceTimer1 = 0f;
            }
            // The interval is stretched by 1/windPulseFrequency, but the blend divides by
            // forceTime2 alone, so the blend passes 1 before the next target is picked. A
            // frequency of zero gives an infinite interval, so the pulse never changes.
            if (forceTimer2 < forceTime2 / windPulseFrequency) {
                rand2 = Mathf.Lerp(prevRand2, this.rand2, forceTimer2 / forceTime2);
            } else {
                rand2 = this.rand2;
                prevRand2 = this.rand2;
                this.rand2 = Random.Range(0f, 1f);
                forceTimer2 = 0f;
            }
            // The squared and cubed random values bias the force toward calm, with rare strong
            // gusts; pulse and turbulence only scale the gust term.
            windForce = rand1 * rand1 * windMain * 20f + rand2 * rand2 * rand2 * windMain * windTurbulence * 20f * windPulseMagnitude;//将力度与脉冲正相关
        }

        public Vector3 getWindForce(Transform target) {
            if (windMode == WindZoneMode.Directional) {
                return transform.forward * windForce;
            } else {
                // Spherical mode pushes outward from the center and falls off linearly to zero at
                // the radius: at half the radius the force is half strength.
                float dis = Vector3.Distance(transform.position, target.position);
                if (dis > radius) return Vector3.zero;
                return (target.position - transform.position).normalized * windForce * (1f - dis / radius);
            }
        }

        private void OnDrawGizmos() {
            if (!useUnityWindZone) {
                Gizmos.color = Color.cyan;
                if (windMode == WindZoneMode.Directional) {
                    //在当前的WindZone位置绘制一个Arrow的线框模型
                    Gizmos.DrawWireMesh(gizmosMesh, transform.position, transform.rotation, meshScale);
                } else {
                    //在当前的WindZone位置绘制一个球体线框。
                    Gizmos.DrawWireSphere(transform.position, radius);
                }

            }
        }
    }

#if UNITY_EDITOR
    [CustomEditor(typeof(PhysicalBoneWindZone))]
    public class PhysicalBoneWindZoneInspector : Editor {
        public override void OnInspectorGUI() {
            SerializedProperty useUnityWindZone = serializedObject.FindProperty("useUnityWindZone");
            EditorGUILayout.PropertyField(useUnityWindZone);
            if (!useUnityWindZone.boolValue) {
                SerializedProperty mode = serializedObject.FindProperty("windMode");
                EditorGUILayout.PropertyField(mode);
                // Index 1 is the second WindZoneMode value; the radius only matters in the
                // spherical mode.
                if (mode.enumValueIndex == 1) {
                    EditorGUILayout.PropertyField(serializedObject.FindProperty("radius"));
                }
                EditorGUILayout.PropertyField(serializedObject.FindProperty("windMain"));
                EditorGUILayout.PropertyField(serializedObject.FindProperty("windTurbulence"));
                EditorGUILayout.PropertyField(serializedObject.FindProperty("windPulseFrequency"));
                EditorGUILayout.PropertyField(serializedObject.FindProperty("windPulseMagnitude"));
            }
            serializedObject.ApplyModifiedProperties();
        }
    }
#endif
}
