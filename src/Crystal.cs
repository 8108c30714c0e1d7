/*
 * Spins its Body child in place. When a collider tagged Player enters its trigger, it reports its
 * shape index to GameMain, plays a haptic pulse, spawns a particle burst tinted with its
 * material's color and destroys itself. Setup must be called before pickup so the index and
 * material type are set.
 */
using UnityEngine;

public class Crystal : MonoBehaviour
{
    private GameObject m_Body;
    private readonly float DEGREES_PER_SECOND = 15.0f;
    private string m_MaterialType;
    private int m_ShapeIndex;

    private void Awake()
    {
        m_Body = transform.Find("Body").gameObject;
    }

    private void Update()
    {
        // Rotates around the body's own position and forward axis, so it spins in place at 15
        // degrees per second, one full turn every 24 seconds.
        m_Body.transform.RotateAround(m_Body.transform.position, m_Body.transform.forward, DEGREES_PER_SECOND * Time.deltaTime);
    }

    public void Setup(int shapeIndex, string materialType)
    {
        this.m_ShapeIndex = shapeIndex;
        this.m_MaterialType = materialType;
    }

    private ParticleSystem CreateParticle()
    {
        GameObject orig = Resources.Load("FX/CrystalParticle") as GameObject;
        var obj = Instantiate(orig);
        var ps = obj.GetComponent<ParticleSystem>();
        var color = Constant.GetColor(this.m_MaterialType);

        // Both color keys hold the same color, so the hue stays constant while the alpha keys fade
        // the particles from opaque at the start of their lifetime to transparent at the end.
        GradientColorKey[] colorKeys = new GradientColorKey[2] { new GradientColorKey( color, 1.0f ), new GradientColorKey( color, 1.0f ) };
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2] { new GradientAlphaKey( 1.0f, 0.0f ), new GradientAlphaKey( 0.0f, 1.0f ) };
        Gradient gradient = new Gradient();
        gradient.SetKeys(colorKeys, alphaKeys);

        var module = ps.colorOverLifetime;
        module.color = gradient;

        return ps;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "Player")
        {
            GameMain.Instance.OnGotCrystal(m_ShapeIndex);

            // 震动
            HapticManager.Play(HapticManager.Type.Midium);

            // 生成粒子
            var particle = CreateParticle();
            // The particle object was instantiated with no parent, so destroying the crystal below
            // does not remove it.
            particle.transform.position = transform.position;
            particle.Play();

            Destroy(gameObject);
        }
    }
}
