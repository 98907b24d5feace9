/*
 * While started, spawns sprite particles at random delays. Each is a sprite named sprName plus a
 * number drawn from a Randomizer built with nFrom and nTo + 1, created through
 * ResourceManager.createSprite. Each particle appears at a random offset within size of this
 * object, moves in a straight line at a random speed for a random time, and is deleted through
 * deleteParticle when its tween completes. StartParticles and StopParticles switch generation on
 * and off.
 */
using UnityEngine;

public class ObjectParticle : ObjBase
{
    public Material material;
    public string sprName;

    public int nFrom = 1, nTo = 3;
    public Vector2 speedMin = new Vector2(50, 50), speedMax = new Vector2(100, 100);
    public float timeMin = 1, timeMax = 2;
    public Vector2 size = new Vector2(100, 100);
    public float delayMin = 0.5f, delayMax = 1;
    public bool startOnAwake = false;

    private Randomizer random;
    private bool started = false;
    private float nextGenerateTime = -1;

    // Use this for initialization
    void Start()
    {
        random = new Randomizer(nFrom, nTo + 1);

        if (startOnAwake)
            started = true;
    }

    private void generateParticle()
    {
        int n = random.GetRandom();
        // For example, sprName "spark" and n 2 give the sprite "spark2" from "spark2.png".
        string name = sprName + n;
        GameObject ps = ResourceManager.createSprite(material, name + ".png", name);
        ps.transform.position = transform.position +
            new Vector3(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y), 0);

        float time = Random.Range(timeMin, timeMax);
        Vector3 speed = new Vector2(Random.Range(speedMin.x, speedMax.x), Random.Range(speedMin.y, speedMax.y));
        // Speed is in units per second, so the path length is speed times time; for example, speed
        // (60,80) for 2 seconds moves the particle by (120,160).
        Vector3 posTo = ps.transform.position + speed * time;

        // oncompletetarget sends the callback to this generator rather than to the particle, with
        // the particle passed as the parameter.
        iTween.MoveTo(ps, iTween.Hash("position", posTo, "time", time, "easetype", "linear",
             "oncompletetarget", gameObject, "oncomplete", "deleteParticle",
            "oncompleteparams", ps));
    }

    void deleteParticle(GameObject obj)
    {
        Delete(obj);
    }

    public void StartParticles()
    {
        started = true;
    }
    public void StopParticles()
    {
        started = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            // A negative time means no spawn is scheduled yet, so the first particle waits a full
            // random delay after starting.
            if (nextGenerateTime < 0)
                nextGenerateTime = Time.time + Random.Range(delayMin, delayMax);

            if (Time.time >= nextGenerateTime)
            {
                generateParticle();
                nextGenerateTime = Time.time + Random.Range(delayMin, delayMax);
            }
        }
    }
}
