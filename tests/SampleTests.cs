/*
 * Checks the sample components one at a time in an empty host scene: a post-process effect, GPU
 * instancing, a wandering mover, a sprite mask's UVs, a mouse highlight, the force-shield shooter
 * with its hit display, and LerpVector. Each test builds the objects and fields a component needs
 * and steps the host once so the component starts. It then checks what the component wrote to
 * materials, transforms or render targets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValraTix;
using Xunit;

/// <summary>The asset samples and helpers.</summary>
public class SampleTests
{
    /// <summary>
    /// Clears the scene before each test, because all tests share one scene.
    /// </summary>
    public SampleTests() => Host.Reset();

    /// <summary>
    /// Adds a MeshRenderer with a new material and returns it as the shared material, the one a
    /// component sees before asking for its own copy.
    /// </summary>
    static Material Shade(GameObject gameObject)
    {
        var renderer = gameObject.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material();
        return renderer.sharedMaterial;
    }

    [Fact]
    public void PostProcessBlitsThroughItsMaterialOrTurnsItselfOff()
    {
        var camera = Scene.Make<Camera>("Camera", Vector3.zero);
        var effect = camera.gameObject.AddComponent<PostProcessExample>();
        effect.PostProcessMat = new Material();
        var other = Scene.Make<Camera>("Other", Vector3.zero);
        var bare = other.gameObject.AddComponent<PostProcessExample>();
        // One step lets both effects start, and the one with no material turns itself off.
        Host.Step();
        RenderTexture source = new RenderTexture(800, 600, 24), destination = new RenderTexture(800, 600, 24);
        // The effect sets the source as its material's main texture and blits into the
        // destination, leaving the destination as the active target.
        Host.RenderImage(camera, source, destination);
        Assert.Same(source, effect.PostProcessMat.mainTexture);
        Assert.Same(destination, RenderTexture.active);
        Assert.False(bare.enabled);
        // The disabled effect leaves the active target as the first blit set it.
        Host.RenderImage(other, destination, source);
        Assert.Same(destination, RenderTexture.active);
    }

    [Fact]
    public void GpuInstancingMakesAThousandCopiesEachWithItsOwnColour()
    {
        var prefab = Host.Asset(new GameObject("Cube"));
        var material = Shade(prefab);
        var example = new GameObject("Instancing").AddComponent<SimpleGPUInstancingExample>();
        example.Prefab = prefab.transform;
        example.InstancedMaterial = material;
        Host.Step();
        // The material gets instancing switched on.
        Assert.True(material.enableInstancing);
        var copies = Host.Components.OfType<MeshRenderer>().Where(c => c.gameObject.activeInHierarchy).ToList();
        Assert.Equal(1000, copies.Count);
        var colours = new HashSet<Color>();
        var block = new MaterialPropertyBlock();
        foreach (var copy in copies)
        {
            Vector3 p = copy.transform.position;
            // Each copy sits on whole-number coordinates. With x and z in −5..4 and y in 0..9,
            // there are 10 values per axis, which makes 1000 cells.
            Assert.True(p.x == (int)p.x && p.y == (int)p.y && p.z == (int)p.z, $"{p}");
            Assert.InRange(p.x, -5, 4);
            Assert.InRange(p.y, 0, 9);
            Assert.InRange(p.z, -5, 4);
            // Each copy's colour is held in its own property block, not the shared material, and
            // all 1000 colours must differ.
            copy.GetPropertyBlock(block);
            colours.Add(block.GetColor("_Color"));
        }
        Assert.Equal(1000, colours.Count);
    }

    [Fact]
    public void SimpleMoveWandersToTargetsInsideItsBoundingVolume()
    {
        var start = new Vector3(1, 2, 3);
        var mover = Scene.Make<SimpleMoveExample>("Mover", start);
        var targets = new HashSet<Vector3>();
        for (int i = 0; i < 500; i++)
        {
            Vector3 before = mover.transform.position;
            Host.Step();
            // m_target is read after every step. A newly seen target must be within 4.2 of the
            // position the mover had before that step.
            var target = mover.Get<Vector3>("m_target");
            if (targets.Add(target)) Assert.InRange(Vector3.Distance(before, target), 0, 4.2f);
            // Targets stay within ±3 in x and z and within ±1 in y of the start point.
            Assert.InRange(target.x - start.x, -3, 3);
            Assert.InRange(target.y - start.y, -1, 1);
            Assert.InRange(target.z - start.z, -3, 3);
        }
        // Over 500 steps the mover must have chosen more than 5 targets.
        Assert.True(targets.Count > 5);
    }

    [Fact]
    public void SpriteMaskGivesTheSpritesInnerUVsToTheSharedMaterial()
    {
        var renderer = Scene.Make<SpriteRenderer>("Mask", Vector3.zero);
        renderer.sharedMaterial = new Material();
        // The texture is 100 × 50, the rect starts at (10, 5) and is 80 × 40, and the border is
        // left 2, bottom 3, right 4, top 5.
        renderer.sprite = new Sprite { texture = new Texture2D(100, 50), rect = new Rect(10, 5, 80, 40), border = new Vector4(2, 3, 4, 5) };
        renderer.gameObject.AddComponent<SpriteMaskController>();
        Host.Step();
        Vector4 uvs = renderer.sharedMaterial.GetVector("_CustomUVS");
        // Inner UVs: (10 + 2) / 100 = 0.12, (5 + 3) / 50 = 0.16, (10 + 80 − 4) / 100 = 0.86, and
        // (5 + 40 − 5) / 50 = 0.8.
        Assert.Equal(new[] { 0.12f, 0.16f, 0.86f, 0.8f }, new[] { uvs.x, uvs.y, uvs.z, uvs.w }, (a, b) => Mathf.Abs(a - b) < 1e-5f);
    }

    [Fact]
    public void HighlightFollowsTheMouseOverItsCollider()
    {
        Scene.Make<Camera>("Camera", new Vector3(0, 0, -10));
        var pickup = Level.Box("Pickup", Vector3.zero, new Vector3(1, 1, 1));
        var renderer = pickup.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material();
        pickup.AddComponent<TormeNia.highlightAnimated>();
        // This mouse position is over the box at the origin. The highlight goes on the renderer's
        // own copy of the material and leaves the shared one at 0.
        Input.mousePosition = new Vector3(400, 300, 0);
        Host.Step();
        Assert.Equal(1, renderer.material.GetFloat("_Highlighted"));
        Assert.Equal(0, renderer.sharedMaterial.GetFloat("_Highlighted"));
        // Moving the mouse off the box turns the highlight off again.
        Input.mousePosition = new Vector3(10, 10, 0);
        Host.Step();
        Assert.Equal(0, renderer.material.GetFloat("_Highlighted"));
    }

    [Fact]
    public void ForceShieldShootsTowardTheMouseShowsHitsAndTheBallExpires()
    {
        var camera = Scene.Make<Camera>("Camera", new Vector3(0, 0, -10));
        var bullet = Host.Asset(Level.Box("Bullet", Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f)));
        // The bullet asset expires after 1 s.
        bullet.AddComponent<ForceShieldDestroyBall>().lifetime = 1;
        var shooter = Scene.Make<ForceShieldShootBall>("Shooter", new Vector3(0, 0, -10));
        shooter.bullet = bullet.AddComponent<Rigidbody>();
        shooter.origshoot = shooter.transform;
        var shield = Level.Box("Shield", new Vector3(0, 1, 0), new Vector3(4, 4, 1));
        shield.AddComponent<ForceShieldImpactDetection>();
        Shade(shield);
        var material = shield.GetComponent<MeshRenderer>().material;
        Input.mousePosition = new Vector3(600, 300, 0);
        Host.Step();
        // Fire1 spawns a copy of the bullet at the shooter. The copy moves at 20 along the ray
        // from the camera to the mouse point 10 units deep.
        Scene.Press("Fire1");
        var shot = Object.FindObjectOfType<ForceShieldDestroyBall>().GetComponent<Rigidbody>();
        Vector3 aim = (camera.ScreenToWorldPoint(new Vector3(600, 300, 10)) - camera.transform.position).normalized;
        Scene.Near(aim * 20, shot.velocity, 1e-3f);
        Assert.Equal(new Vector3(0, 0, -10), shot.transform.position);

        // Once the shot is placed on the shield, the shield's material holds a hit position and a
        // hit time of 480.
        shot.transform.position = new Vector3(1, 0, -0.5f);
        Host.Step();
        Assert.Equal(new Vector4(1, -1, -0.45f, 0), material.GetVector("_HitPosition"));
        Assert.Equal(480, material.GetFloat("_HitTime"), 2);
        // The hit time falls by 100 in 0.1 s. After 0.5 s more it stops at 0 rather than going
        // negative.
        Host.Run(0.1f);
        Assert.Equal(380, material.GetFloat("_HitTime"), 2);
        Host.Run(0.5f);
        Assert.Equal(0, material.GetFloat("_HitTime"));
        // By here the shot has lived about 0.64 s. It is gone 0.44 s later, past its 1 s lifetime,
        // and == null is true for destroyed objects.
        Assert.True(shot != null);
        Host.Run(0.44f);
        Assert.True(shot == null);
    }

    [Fact]
    public void LerpVectorClampsT()
    {
        Vector3 a = new Vector3(0, 2, -4), b = new Vector3(4, 6, 4);
        // At t 0.25: (0, 2, −4) + 0.25 × (4, 4, 8) = (1, 3, −2). At t 1.5, t is clamped to 1 and
        // the result is b.
        Assert.Equal(new Vector3(1, 3, -2), VectorMethods.LerpVector(a, b, 0.25f));
        Assert.Equal(b, VectorMethods.LerpVector(a, b, 1.5f));
    }
}
