/*
 * A camera image effect that copies each frame unchanged. While a water drop runs, it draws over
 * the frame a 32 by 24 grid mesh textured with that frame, whose vertices a ripple simulation
 * pushes around. DropWater seeds a ripple at a screen position and gives it 3 seconds. Update
 * advances the ripple every other frame until that time runs out. The Enabled switch stops only
 * the drawing, not the simulation.
 */
using UnityEngine;

public class PostEffectsSystem : MonoBehaviour
{
    private static bool m_Enabled = true;

    public static bool Enabled
    {
        get { return m_Enabled; }
        set { m_Enabled = value; }
    }

    void Start()
    {
        WaterDrop.Initialize();
    }

    void Update()
    {
        if (WaterDrop.Enabled)
            WaterDrop.Update();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination);

        if (Enabled && WaterDrop.Enabled)
            WaterDrop.Render(source);
    }

    public static void DropWater(Vector3 position)
    {
        WaterDrop.Enabled = true;
        WaterDrop.Generate(position);
        WaterDrop.TotalTime = 3.0f;
    }

    public static void StopWaterDrop()
    {
        WaterDrop.Enabled = false;
    }

    public static class WaterDrop
    {
        public static bool Enabled = false;
        public static float TotalTime = 3.0f;

        private const int m_ResX = 32;
        private const int m_ResY = 24;
        private const float m_Power = 0.00005f;
        private const float m_Flexibility = 0.05f;

        private static Material m_Material = null;
        private static Mesh m_Mesh;
        private static Matrix4x4 m_Matrix;

        /// <summary>
        /// One height per grid corner, 33 by 25. p holds the previous step and n the current one,
        /// and they swap after every step.
        /// </summary>
        private static float[,] A = new float[m_ResX + 1, m_ResY + 1];
        private static float[,] B = new float[m_ResX + 1, m_ResY + 1];

        private static Vector3[] backVert;
        private static float[,] p = null;
        private static float[,] n = null;
        private static bool m_skipStep = false;

        public static void Initialize()
        {
            // The plane is scaled by the grid size and placed at (512, 384). backVert keeps the
            // rest positions, so each step offsets from them instead of adding up.
            m_Matrix = Matrix4x4.TRS(new Vector3(512.0f, 384, -9000.0f),
                Quaternion.Euler(-90.0f, 360.0f, 0.0f), new Vector3(m_ResX, 1.0f, m_ResY));
            m_Mesh = CreatePlane.Generate(CreatePlane.Orientation.Horizontal, CreatePlane.AnchorPoint.Center,
                m_ResX, m_ResY, 1024 / 32, 1024 / 32);
            backVert = new Vector3[m_Mesh.vertexCount];
            m_Mesh.vertices.CopyTo(backVert, 0);
            m_Mesh.colors = new Color[m_Mesh.vertexCount];
        }

        private static void UpdateWaves()
        {

            // Each inner vertex moves by the height slope across its neighbours and brightens with
            // its own height, while border vertices stay put. The next height is 1.95·n − 0.95·p
            // plus the neighbour mean minus n. It is written over p, which then becomes current.
            var vertices = m_Mesh.vertices;
            var colors = m_Mesh.colors;

            for (int j = 1; j < m_ResX; j++)
            {
                for (int k = 1; k < m_ResY; k++)
                {
                    var newOffset = new Vector3(0.0f, 0.0f, 0.0f);
                    newOffset.x -= n[j - 1, k] * 200;
                    newOffset.x += n[j + 1, k] * 200;
                    newOffset.z -= n[j, k - 1] * 200;
                    newOffset.z += n[j, k + 1] * 200;

                    vertices[GetIndex(j, k)] = backVert[GetIndex(j, k)] + newOffset * 15;
                    colors[GetIndex(j, k)] = Color.white * (Mathf.Abs(n[j, k]) * 1000);

                    var an = (n[j - 1, k] + n[j + 1, k] + n[j, k + 1] + n[j, k - 1]) * 0.25f - n[j, k];
                    p[j, k] = 1.95f * n[j, k] - 0.95f * p[j, k] + an;
                }
            }

            var tmp = p;
            p = n;
            n = tmp;

            m_Mesh.vertices = vertices;
            m_Mesh.colors = colors;
        }

        /// <summary>
        /// Vertices run row by row, 33 to a row, so (2, 1) is index 35.
        /// </summary>
        private static int GetIndex(int x, int y)
        {
            return y * (m_ResX + 1) + x;
        }

        public static void Generate(int x, int y)
        {
            // Starts from still water, then dents a 7 by 5 block around (x+3, y+3) by weight 6 −
            // j² − k², never below 0. The centre gets 6, (±1, ±1) gets 4 and (±3, ±1) gets none.
            // Clamping piles edge drops onto the border cells.
            A = new float[m_ResX + 1, m_ResY + 1];
            B = new float[m_ResX + 1, m_ResY + 1];
            p = A;
            n = B;

            for (int j = -3; j < 4; j++)
            {
                for (int k = -2; k < 3; k++)
                {
                    var power = 6 - j * j - k * k;
                    if (power < 0)
                        power = 0;
                    var x1 = Mathf.Clamp((j + x) + 3, 0, m_ResX - 1);
                    var y1 = Mathf.Clamp((k + y) + 3, 0, m_ResY - 1);
                    n[x1, y1] -= power * m_Power;

                }
            }
        }

        public static void Generate(Vector3 position)
        {
            // The cast binds before the division. On a 1024 by 768 screen a cell is 32 pixels, so
            // (512, 384) gives (15, 11), and the dent centres on (18, 14).
            var x = (int)position.x / (UnityEngine.Screen.width / m_ResX) - 1;
            var y = (int)position.y / (UnityEngine.Screen.height / m_ResY) - 1;

            Generate(x, y);
        }

        public static void Update()
        {
            // Counts down frame time, and at zero the drop switches itself off.
            if ((TotalTime -= Time.deltaTime) < 0)
            {
                Enabled = false;
                return;
            }


            // Alternate frames are skipped, which halves the simulation rate.
            if (!m_skipStep)
                UpdateWaves();

            m_skipStep = !m_skipStep;
        }

        public static void Render(Texture texture)
        {
            // The material is created on the first draw and reused after that, with only its
            // texture reset each time.
            if (m_Material == null)
                m_Material = new Material(ShaderHelper.Find("WaterDrop"));
            m_Material.mainTexture = texture;
            m_Material.SetPass(0);

            Graphics.DrawMeshNow(m_Mesh, m_Matrix);
        }
    }
}
