/*
 * Checks the image effects chained by ImageEffectCameraHandler, gizmo and debug drawing, the
 * animator variable assets and state machine behaviours, and the audio container and pool.
 * Effect<T> gives each effect an order and a material whose shader is found by the effect's name,
 * so a material's shader name tells which effect owns it. Set writes private fields on plain
 * objects through reflection, while EngineHost.SetField serves components and assets. Drawing
 * asserts read EngineHost.Drawn, and the audio asserts step fades with TestHost.Frame(deltaTime).
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CustomFramework.Animations;
using CustomFramework.Audio;
using CustomFramework.Gizmo;
using CustomFramework.Rendering.ImageEffects;
using UnityEngine;
using Xunit;

namespace CustomFramework.Tests
{
    /// <summary>
    /// Records its name each time it is applied and lets the effect go ahead. This makes the order
    /// of applied effects visible.
    /// </summary>
    public class RecordingEffect : AImageEffect
    {
        public static readonly List<string> Applied = new List<string>();

        protected override bool BeforeApplyImageEffect(ImageEffectCameraHandler targetCam, Material usedMaterial, RenderTexture src, RenderTexture dest)
        {
            Applied.Add(name);
            return true;
        }
    }

    public class RenderingAudioTests
    {
        /// <summary>
        /// The caller's fields come first, then the effect order and the material. All of them are
        /// set before activation through TestHost.Build.
        /// </summary>
        private static T Effect<T>(string name, int order, params (string, object)[] fields) where T : AImageEffect
        {
            return TestHost.Build<T>(name, fields.Concat(new (string, object)[] { ("_effectOrder", order), ("_materialPrefab", new Material(Shader.Find(name))) }).ToArray());
        }

        /// <summary>
        /// These binding flags find non-public instance fields on the runtime type. A private field
        /// declared only on a base class would not be found, and GetField would return null.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void ImageEffectCameraHandler_ChainsItsEffectsInOrderWhenItsCameraRenders()
        {
            TestHost.NewScene();
            RecordingEffect.Applied.Clear();
            // The effect list below is deliberately out of order and mixes in a null entry, a
            // destroyed effect and a disabled effect.
            var late = Effect<RecordingEffect>("Late", 5);
            var early = Effect<RecordingEffect>("Early", 4);
            var gone = Effect<RecordingEffect>("Gone", 0);
            var off = Effect<RecordingEffect>("Off", 0);
            off.enabled = false;
            var rain = Effect<WorldImageEffect_Rain>("Rain", 1);
            rain.SetDensity(0.7f);
            var dizzy = Effect<ImageEffect_Dizziness>("Dizzy", 2, ("_effectPercent", 0.5f));
            var lut = Effect<ImageEffect_ColorLUT>("Lut", 3, ("_lutTexture3D", new Texture3D(2, 2, 2, TextureFormat.RGBA32, false)), ("_percent", 0.5f));
            var lightAdd = new GameObject("LightAdd").AddComponent<Camera>();
            lightAdd.targetTexture = new RenderTexture(4, 2, 0, RenderTextureFormat.ARGB32);
            var lightMult = new GameObject("LightMult").AddComponent<Camera>();
            lightMult.targetTexture = new RenderTexture(4, 2, 0, RenderTextureFormat.ARGB32);
            var lighting = Effect<ScreenLightingImageEffect>("Lighting", 6, ("_lightAddCam", lightAdd), ("_lightMultCam", lightMult));
            // Unlit has an add camera but no mult camera.
            var unlit = Effect<ScreenLightingImageEffect>("Unlit", 0, ("_lightAddCam", lightAdd));

            GameObject camObject = new GameObject("Camera");
            // The camera object stays inactive until the handler's private fields are set.
            camObject.SetActive(false);
            Camera camera = camObject.AddComponent<Camera>();
            camera.targetTexture = new RenderTexture(4, 2, 0, RenderTextureFormat.ARGB32);
            camera.backgroundColor = Color.green;
            camObject.transform.position = new Vector3(1, 2, -10);
            var handler = camObject.AddComponent<ImageEffectCameraHandler>();
            EngineHost.SetField(handler, "_camera", camera);
            EngineHost.SetField(handler, "_imageEffects", new List<AImageEffect> { late, lighting, null, unlit, gone, off, lut, early, dizzy, rain });
            camObject.SetActive(true);
            TestHost.Frame();
            // Destroyed only after the first frame, so the handler's list still holds a destroyed
            // reference when the camera renders.
            Object.DestroyImmediate(gone.gameObject);

            Texture2D preview = null;
            handler.RequestWorldTexture(texture => preview = texture);
            camera.Render();
            // Of the recording effects, only Early (order 4) and then Late (order 5) ran, although
            // the list holds Late first. The destroyed Gone and the disabled Off were skipped.
            Assert.Equal(new[] { "Early", "Late" }, RecordingEffect.Applied);
            Assert.True(TestHost.Logged(LogType.Warning, "had null effects"));
            var target = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            RenderTexture.active = camera.targetTexture;
            target.ReadPixels(new Rect(0, 0, 4, 2), 0, 0);
            // With these effects the target still shows the green background, and the requested
            // world texture holds the same colour.
            Assert.Equal((Color.green, Color.green), (target.GetPixel(3, 1), preview.GetPixel(0, 0)));
            // The requested texture matches the camera target's 4x2 size.
            Assert.Equal((4, 2), (preview.width, preview.height));

            Assert.Equal("Rain", rain.UsedMaterial.shader.name);
            Assert.Equal(0.7f, rain.UsedMaterial.GetFloat("_Density"));
            // The rain material receives the camera's camera-to-world matrix.
            Assert.Equal(camera.cameraToWorldMatrix, rain.UsedMaterial.GetMatrix("_CamToWorld"));
            float perlin = dizzy.UsedMaterial.GetFloat("_PerlinValue");
            // The dizziness offset is (1 - perlin) * 0.0175; a perlin value of 0.2 gives 0.014.
            Assert.Equal(((1 - perlin) * 0.0175f, 0.5f), (dizzy.UsedMaterial.GetFloat("_Offset"), dizzy.UsedMaterial.GetFloat("_EffectPercent")));
            Assert.Equal(new Vector4(Mathf.Sin(Time.time), Mathf.Cos(Time.time), 0, 0), dizzy.UsedMaterial.GetVector("_GhostDir"));
            Assert.Equal(0.5f, lut.UsedMaterial.GetFloat("_LutPercent"));
            Assert.NotNull(lut.UsedMaterial.GetTexture("_ColorLut"));
            Assert.Same(lightAdd.targetTexture, lighting.UsedMaterial.GetTexture("_AddTex"));
            Assert.Same(lightMult.targetTexture, lighting.UsedMaterial.GetTexture("_MultTex"));
            // The shadow colour is expected to become the mult camera's background colour.
            lighting.SetShadowColor(Color.blue);
            Assert.Equal(Color.blue, lightMult.backgroundColor);

            lut.SetPercent(0.25f);
            Assert.Equal(0.25f, lut.UsedMaterial.GetFloat("_LutPercent"));
            lut.SetPercent(0);
            dizzy.SetEffectPercent(-1);
            // A LUT percent of 0 and a negative dizziness percent are both expected to disable
            // their effects.
            Assert.False(lut.enabled || dizzy.enabled);
            RecordingEffect.Applied.Clear();
            TestHost.Logs.Clear();
            preview = null;
            camera.Render();
            Assert.Equal(new[] { "Early", "Late" }, RecordingEffect.Applied);
            // The null-effects warning is expected on the first render only, not again on later
            // renders.
            Assert.False(TestHost.Logged(LogType.Warning, "had null effects"));
            // The world texture request is answered once, not on every later render.
            Assert.Null(preview);
        }

        [Fact]
        public void Gizmos_RecordCameraRectDistanceCircleAndDebugRect()
        {
            TestHost.NewScene();
            Screen.SetResolution(16, 8, false);
            var rect = TestHost.Build<Gizmo_CameraRect>("Rect", ("_cameraHeight", 10f));
            rect.SendMessage("OnDrawGizmos");
            Assert.Equal(4, EngineHost.Drawn.Count);
            // At 16x8 the aspect is 2, so a camera height of 10 gives a top edge at y = 10 running
            // from x = -20 to 20. It is the first of four yellow lines.
            Assert.Equal((new Vector3(-20, 10, 0), new Vector3(20, 10, 0), Color.yellow), (EngineHost.Drawn[0].From, EngineHost.Drawn[0].To, EngineHost.Drawn[0].Color));

            EngineHost.Drawn.Clear();
            Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
            b.position = new Vector3(5, 12, 0);
            var measure = TestHost.Build<Gizmo_DistanceMeasurement>("Measure", ("_labelColor", Color.blue), ("_fontSize", 20));
            measure.SendMessage("OnDrawGizmos");
            // With no points assigned, nothing is drawn.
            Assert.Empty(EngineHost.Drawn);
            EngineHost.SetField(measure, "_pointA", a);
            EngineHost.SetField(measure, "_pointB", b);
            measure.SendMessage("OnDrawGizmos");
            Drawing line = EngineHost.Drawn[0], label = EngineHost.Drawn[1];
            Assert.Equal(("Line", Color.red, new Vector3(5, 12, 0)), (line.Kind, line.Color, line.To));
            // The distance from (0,0,0) to (5,12,0) is 13. The label sits at the midpoint
            // (2.5,6,0) in the configured colour and font size.
            Assert.Equal(("Label", new Vector3(2.5f, 6, 0), Color.blue, 20), (label.Kind, label.From, label.Color, label.FontSize));
            Assert.Contains("13", label.Text);
            Assert.Contains("2s", label.Text);

            EngineHost.Drawn.Clear();
            Gizmos.color = Color.white;
            GizmosUtility.PopColor();
            GizmosUtility.LabeledCircle(new Vector2(1, 1), 2, "Spawn", Color.green);
            Assert.Equal(("WireSphere", 2f, Color.green), (EngineHost.Drawn[0].Kind, EngineHost.Drawn[0].Radius, EngineHost.Drawn[0].Color));
            Assert.Equal(("Label", "Spawn", Color.green), (EngineHost.Drawn[1].Kind, EngineHost.Drawn[1].Text, EngineHost.Drawn[1].Color));
            // LabeledCircle draws in the given colour but is expected to leave Gizmos.color as it
            // found it.
            Assert.Equal(Color.white, Gizmos.color);

            EngineHost.Drawn.Clear();
            DebugUtil.DrawDebugRect(new Rect(0, 0, 2, 1), Color.red);
            // A rect at (0,0) with width 2 and height 1 gives four debug lines. They start at its
            // corners in counter-clockwise order.
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(0, 1, 0) }, EngineHost.Drawn.Select(d => d.From));
            Assert.All(EngineHost.Drawn, d => Assert.Equal(("DebugLine", Color.red), (d.Kind, d.Color)));
        }

        [Fact]
        public void AnimVarsAndStateMachineBehaviours_SetAnimatorParametersByHash()
        {
            TestHost.NewScene();
            var animator = new GameObject("Animator").AddComponent<Animator>();
            var jumping = ScriptableObject.CreateInstance<AnimBool>();
            EngineHost.SetField(jumping, "_varName", "IsJumping");
            var speed = ScriptableObject.CreateInstance<AnimFloat>();
            EngineHost.SetField(speed, "_invertValue", true);
            EngineHost.SetField(speed, "_varName", "Speed");
            var state = ScriptableObject.CreateInstance<AnimInt>();
            EngineHost.SetField(state, "_varName", "State");
            // Each variable asset exposes the animator hash of its name.
            Assert.Equal(Animator.StringToHash("IsJumping"), jumping.Hash);

            jumping.SetValue(true, animator);
            speed.SetValue(4, animator);
            state.SetValue(3, animator);
            // With _invertValue set, SetValue(4) stores 1/4 = 0.25 on the animator, while GetValue
            // returns 4 again.
            Assert.Equal((true, 0.25f, 4f, 3), (animator.GetBool(Animator.StringToHash("IsJumping")), animator.GetFloat(Animator.StringToHash("Speed")), speed.GetValue(animator), state.GetValue(animator)));

            var setBool = ScriptableObject.CreateInstance<SMB_SetBool>();
            EngineHost.SetField(setBool, "_boolVar", jumping);
            EngineHost.SetField(setBool, "_when", SMB_SetBool.When.Exit);
            // With When.Exit, enter is expected to leave the bool true and exit to set it false.
            setBool.OnStateEnter(animator, default, 0);
            Assert.True(jumping.GetValue(animator));
            setBool.OnStateExit(animator, default, 0);
            Assert.False(jumping.GetValue(animator));
            var setInt = ScriptableObject.CreateInstance<SMB_SetInt>();
            EngineHost.SetField(setInt, "_animInt", state);
            EngineHost.SetField(setInt, "_value", 9);
            setInt.OnStateEnter(animator, default, 0);
            Assert.Equal(9, state.GetValue(animator));

            foreach (LogType type in new[] { LogType.Log, LogType.Warning, LogType.Error, LogType.Exception, LogType.Assert })
            {
                var log = ScriptableObject.CreateInstance<SMB_LogMessage>();
                EngineHost.SetField(log, "_msg", "entered " + type);
                EngineHost.SetField(log, "_logType", type);
                log.OnStateEnter(animator, default, 0);
            }
            // Each SMB_LogMessage is expected to log through its own log type, in the order
            // entered.
            Assert.Equal(new[] { LogType.Log, LogType.Warning, LogType.Error, LogType.Exception, LogType.Assert }, TestHost.Logs.Where(l => l.Text.Contains("entered")).Select(l => l.Type));
            var info = ScriptableObject.CreateInstance<SMB_LogStateInfo>();
            EngineHost.SetField(info, "_msg", "state");
            info.OnStateEnter(animator, default, 2);
            // The state info message includes the layer index passed to OnStateEnter.
            Assert.True(TestHost.Logged(LogType.Log, "Msg: state. LayerIndex: 2."));
        }

        /// <summary>
        /// Builds an element through reflection with a fixed death fade time of 0.2 seconds.
        /// </summary>
        private static AudioContainerElement Element(float weight, float lifeTime, params AudioClip[] clips)
        {
            var element = new AudioContainerElement();
            Set(element, "_clips", clips);
            Set(element, "_weight", weight);
            Set(element, "_lifeTime", lifeTime);
            Set(element, "_deathFadingTime", 0.2f);
            return element;
        }

        [Fact]
        public void AudioContainer_PicksAWeightedElementWhenItsChanceToPlayAllows()
        {
            TestHost.NewScene();
            AudioClip clip = AudioClip.Create("beep", 44100, 1, 44100, false);
            var never = Element(0, 1, clip);
            var always = Element(3, 1, clip);
            var container = ScriptableObject.CreateInstance<AudioContainer>();
            EngineHost.SetField(container, "_clips", new List<AudioContainerElement> { never, always });
            // With weights 0 and 3, the accumulated chances are expected to be 0 and 1.
            Assert.Equal((0f, 1f), (never.GetRandAccumChance(), always.GetRandAccumChance()));

            // The seed makes the 20 draws repeatable. The zero-weight element should never be
            // picked.
            Random.InitState(5);
            Assert.All(Enumerable.Range(0, 20), i => Assert.Same(always, container.GetRandElement()));
            Assert.Equal((1f, 0.5f, 10f), (always.GetDeathVolume(0), always.GetDeathVolume(0.5f), always.GetMinDist()));
            EngineHost.SetField(container, "_chanceToPlay", 0f);
            // A chance to play of 0 means no element is returned.
            Assert.Null(container.GetRandElement());

            Set(always, "_pitchMin", 2f);
            Set(always, "_pitchMax", 2f);
            EngineHost.SetField(container, "_pitchMin", 2f);
            EngineHost.SetField(container, "_pitchMax", 2f);
            Set(always, "_maxVolume", 0.5f);
            Set(always, "_minVolume", 0.5f);
            EngineHost.SetField(container, "_volumeMin", 0.8f);
            EngineHost.SetField(container, "_volumeMax", 0.8f);
            // The element's volume of 0.5 times the container's 0.8 gives 0.4.
            Assert.Equal((3f, 0.4f), (always.GetRandPitch(), always.GetRandVolume()));
            var empty = Element(1, 1);
            // An element with no clips is expected to warn on validation and return no clip.
            empty.OnValidate(container);
            Assert.Null(empty.GetClip());
            Assert.True(TestHost.Logged(LogType.Warning, "Clips are empty"));
        }

        [Fact]
        public void AudioPool_PlaysPooledSoundsThatFollowFadeAndReturn()
        {
            TestHost.NewScene();
            GameObject prefab = EngineHost.CreatePrefab("Sfx");
            var source = prefab.AddComponent<AudioSource>();
            var managedPrefab = prefab.AddComponent<ManagedAudio>();
            EngineHost.SetField(managedPrefab, "_audioSource", source);
            var pool = new AudioPool();
            Set(pool, "_audioSourcePrefab", managedPrefab);
            // Init prepares the pool from the prefab before any Play call.
            pool.Init();
            AudioClip clip = AudioClip.Create("beep", 44100, 1, 44100, false);
            var container = ScriptableObject.CreateInstance<AudioContainer>();
            EngineHost.SetField(container, "_clips", new List<AudioContainerElement> { Element(1, 0.3f, clip) });

            // The sound's first step adds the current frame's delta time, which another test may have set.
            TestHost.Frame();
            ManagedAudio first = pool.Play(null, new Vector3(1, 2, 0), container);
            Assert.True(first.IsPlaying && first.GetAudioSource() != source);
            // Plays a pooled copy, not the prefab's source, at the given position under "SfxRoot",
            // with the container's clip.
            Assert.Equal((new Vector3(1, 2, 0), "SfxRoot", clip), (first.transform.position, first.transform.parent.name, first.GetAudioSource().clip));
            var volumes = new List<float>();
            for (int i = 0; i < 10; i++)
            {
                TestHost.Frame(0.1f);
                volumes.Add(first.GetAudioSource().volume);
            }
            Assert.False(first.gameObject.activeSelf || first.IsPlaying);
            // With a lifetime of 0.3 seconds and a fade of 0.2, volumes[i] is read after i + 1
            // steps of 0.1 seconds. It is full at index 2, fading at 4 and silent at 6, after
            // which the sound is deactivated.
            Assert.True(volumes[2] == 1f && volumes[4] < 1f && volumes[6] == 0f);
            // A finished sound goes back to the pool and is handed out again.
            Assert.Same(first, pool.Play(null, Vector3.zero, container));

            Transform player = new GameObject("Player").transform;
            player.position = new Vector3(5, 0, 0);
            ManagedAudio following = pool.PlayWithOffset(player, new Vector3(0, 1, 0), container);
            Assert.NotSame(first, following);
            player.position = new Vector3(8, 0, 0);
            TestHost.Frame(0.01f);
            // A sound played with an offset follows its target, so a player at (8,0,0) gives
            // (8,1,0).
            Assert.Equal(new Vector3(8, 1, 0), following.transform.position);
            Object.Destroy(player.gameObject);
            first.StopInstant();
            // StopInstant deactivates the sound at once with zero volume.
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(0f, first.GetAudioSource().volume);
            for (int i = 0; i < 5; i++)
                TestHost.Frame(0.01f);
            // The following sound keeps playing after its target is destroyed.
            Assert.True(following.IsPlaying);
            following.Stop();
            for (int i = 0; i < 3; i++)
                TestHost.Frame(0.1f);
            // Stop fades out over 0.2 seconds, so the sound is inactive after three steps of 0.1
            // seconds.
            Assert.False(following.gameObject.activeSelf);
        }
    }
}
