/*
 * Checks the PP2D tile map, bit mapper, integer vector and tile set, and a group of scene
 * components: the interval trigger detector, GenericEvent, CanvasGroupFade,
 * SpriteRendererGradientAnimation, SelteVan_SpriteRenderer, and the reference, sorting and camera
 * helpers. Most component tests start with TestHost.NewScene and create the object inactive. They
 * then write private serialized fields through EngineHost.SetField and only afterwards activate
 * the object, so the component's activation code already sees those fields. Time is advanced with
 * TestHost.Frame, and the asserts read back engine state such as alpha, colours, property blocks
 * and camera textures. TileIdOf turns an eight-bit neighbour mask into a small map around the
 * origin.
 */
using System.Collections.Generic;
using System.Linq;
using PP2D;
using UnityEngine;
using Xunit;

namespace CustomFramework.Tests
{
    public class Hurtable : MonoBehaviour
    {
        public bool Valid = true;
    }

    /// <summary>
    /// The detector is expected to skip a collider whose Hurtable has Valid set to false, and the
    /// interval test uses this to make an entry be refused.
    /// </summary>
    public class DamageZone : AIntervalTriggerDetector2D<Hurtable>
    {
        protected override bool IsValidTarget(Hurtable t) => t.Valid;
    }

    public class ComponentTests
    {
        /// <summary>
        /// Bit i of a neighbour mask stands for Neighbours[i]: Up is 1, UpLeft 2, Left 4, DownLeft
        /// 8, Down 16, DownRight 32, Right 64 and UpRight 128. The masks in the asserts are read
        /// this way.
        /// </summary>
        private static readonly PP2D_Vec2i[] Neighbours =
        {
            PP2D_Vec2i.Up, PP2D_Vec2i.UpLeft, PP2D_Vec2i.Left, PP2D_Vec2i.DownLeft,
            PP2D_Vec2i.Down, PP2D_Vec2i.DownRight, PP2D_Vec2i.Right, PP2D_Vec2i.UpRight
        };

        /// <summary>
        /// Places a tile at each neighbour offset whose bit is set and none at the origin, then
        /// asks a fresh bit mapper for the origin's tile id; mask 1 | 64, for example, fills only
        /// the Up and Right cells.
        /// </summary>
        private static int TileIdOf(int neighbourMask, PP2D_BitType bitType)
        {
            var map = new PP2D_TileMap2D<string>();
            for (int bit = 0; bit < 8; bit++)
            {
                if ((neighbourMask & (1 << bit)) != 0)
                    map.AddTile("tile", Neighbours[bit]);
            }
            return new PP2D_BitMapper<string>().GetTileId(map, PP2D_Vec2i.Zero, bitType);
        }

        [Fact]
        public void PP2D_TileMapBitMapperAndVectors()
        {
            var map = new PP2D_TileMap2D<string>();
            map.AddTile("a", new PP2D_Vec2i(1, 2));
            map.AddTile("b", new PP2D_Vec2i(1, 2));
            // A second AddTile on the same cell is expected to replace the first, so the cell
            // reads "b"; the origin, never filled, reports no tile.
            Assert.Equal(("b", true, false), (map.GetTileAt(new PP2D_Vec2i(1, 2)), map.HasTileAt(new PP2D_Vec2i(1, 2)), map.HasTileAt(PP2D_Vec2i.Zero)));
            // RemoveTileAt hands back the tile it removed, and null once the cell is already
            // empty.
            Assert.Equal("b", map.RemoveTileAt(new PP2D_Vec2i(1, 2)));
            Assert.Null(map.RemoveTileAt(new PP2D_Vec2i(1, 2)));

            // Under Bit4, Up plus Right gives 9, no neighbours gives 12, and Down plus the UpLeft
            // diagonal gives 0.
            Assert.Equal((9, 12, 0), (TileIdOf(1 | 64, PP2D_BitType.Bit4), TileIdOf(0, PP2D_BitType.Bit4), TileIdOf(16 | 2, PP2D_BitType.Bit4)));
            // Under Bit8, Up, UpLeft and Left give 23; Up, Left and DownRight give 26; all eight
            // give 12; and BitType.None gives -1 for mask 5.
            Assert.Equal((23, 26, 12, -1), (TileIdOf(1 | 2 | 4, PP2D_BitType.Bit8), TileIdOf(1 | 4 | 32, PP2D_BitType.Bit8), TileIdOf(255, PP2D_BitType.Bit8), TileIdOf(5, PP2D_BitType.None)));

            // (1.7, -1.7) is expected to become (1, -1), which is truncation toward zero; flooring
            // would give -2 for y.
            var v = new PP2D_Vec2i(new Vector2(1.7f, -1.7f));
            Assert.Equal(new PP2D_Vec2i(1, -1), v);
            // (-3, 3) / 2 gives (-1, 1), the same truncation toward zero that C# integer division
            // uses.
            Assert.Equal(new PP2D_Vec2i(-1, 1), new PP2D_Vec2i(-3, 3) / 2);
            // 2 * One - UnitX is (2, 2) - (1, 0) = (1, 2).
            Assert.True(PP2D_Vec2i.Up + PP2D_Vec2i.Left == PP2D_Vec2i.UpLeft && 2 * PP2D_Vec2i.One - PP2D_Vec2i.UnitX == new PP2D_Vec2i(1, 2));
            Assert.Equal(new Vector2(-1, 1), (-new PP2D_Vec2i(1, -1)).ToVector2());
        }

        [Fact]
        public void PP2D_EveryNeighbourLayoutHasItsOwnTileUnderTheCornerRule()
        {
            // Each of the 256 masks must give an id from 0 to 46, and together they must produce
            // exactly 47 different ids, so every id in that range is used.
            var bit8 = Enumerable.Range(0, 256).Select(mask => TileIdOf(mask, PP2D_BitType.Bit8)).ToArray();
            Assert.All(bit8, id => Assert.InRange(id, 0, 46));
            Assert.Equal(47, bit8.Distinct().Count());
            // A corner counts only beside both of its edges: a lone diagonal leaves the tile as it is.
            Assert.Equal(TileIdOf(1, PP2D_BitType.Bit8), TileIdOf(1 | 2 | 128 | 32, PP2D_BitType.Bit8));
            // Bit4 gives 16 distinct ids over the same 256 masks, the number of on/off
            // combinations of four neighbours.
            Assert.Equal(16, Enumerable.Range(0, 256).Select(mask => TileIdOf(mask, PP2D_BitType.Bit4)).Distinct().Count());
        }

        [Fact]
        public void PP2D_TileSetPicksPrefabsByTileIdAndPredicate()
        {
            // Creates a prefab carrying a PP2D_Element and writes its private tile id and
            // secondary id directly.
            PP2D_Element Element(int tileId, int secondary)
            {
                var element = EngineHost.CreatePrefab("Tile" + tileId).AddComponent<PP2D_Element>();
                EngineHost.SetField(element, "_tileId", tileId);
                EngineHost.SetField(element, "_secondaryId", secondary);
                return element;
            }
            var set = ScriptableObject.CreateInstance<PP2D_TileSet>();
            var prefabs = new List<PP2D_Element> { Element(5, 0), Element(5, 1), Element(7, 0) };
            // The set receives this very list. The test later adds a tile 9 prefab to it and
            // expects the set to find that prefab without being given the list again.
            EngineHost.SetField(set, "_prefabs", prefabs);

            // With two tile 5 prefabs and no predicate, only the TileId of the result is checked,
            // not which of the two comes back.
            Assert.Equal(5, set.GetObjectPrefab(5).TileId);
            Assert.Same(prefabs[1], set.GetObjectPrefab(5, e => e.SecondaryId == 1));
            // Tile 7 exists but fails the predicate, so the expected result is null rather than
            // the tile 7 prefab.
            Assert.Null(set.GetObjectPrefab(7, e => e.SecondaryId == 1));
            Assert.Null(set.GetObjectPrefab(9));
            // A tile id of -1 is expected to match on the predicate alone, picking the tile 7
            // prefab.
            Assert.Same(prefabs[2], set.GetObjectPrefab(-1, e => e.TileId == 7));
            prefabs.Add(Element(9, 0));
            Assert.Same(prefabs[3], set.GetObjectPrefab(9));
        }

        [Fact]
        public void PixelSnapping_SnapsToPixelCentresWithTheHalfPixelOffset()
        {
            // MinMax works per axis: from (3, -1) and (1, 2) it takes min (1, -1) and max (3, 2).
            PP2D_Utility.MinMax(new Vector2(3, -1), new Vector2(1, 2), out Vector2 min, out Vector2 max);
            Assert.Equal((new Vector2(1, -1), new Vector2(3, 2)), (min, max));
            // At 16 pixels per unit a pixel is 0.0625 units, and with the half-pixel offset the
            // centres sit at 0.03125 + n * 0.0625. The value 0.5 is 8 pixels, equally far from the
            // centres at 7.5 and 8.5, and the higher one, 0.53125, is expected.
            Assert.Equal(0.53125f, PP2D_Utility.SnapToNeatestPixel(new Vector2(0.5f, 0), 16).x);
            // 0.51 is 8.16 pixels, nearest to the 8.5 centre, so the result is again 0.53125.
            Assert.Equal(0.53125f, PP2D_Utility.SnapToNeatestPixel(new Vector2(0.51f, 0), 16).x);
            // Without the offset, 0.53 is 8.48 pixels, which goes to pixel 8, that is 0.5.
            Assert.Equal(0.5f, PP2D_Utility.SnapToNeatestPixel(new Vector2(0.53f, 0), 16, false).x);

            TestHost.NewScene();
            GameObject go = new GameObject("Snapped");
            go.SetActive(false);
            go.transform.position = new Vector3(0.51f, 0.2f, 3);
            var snapped = go.AddComponent<PixelSnapped>();
            EngineHost.SetField(snapped, "_pixelsPerUnit", 16f);
            EngineHost.SetField(snapped, "_halfPixelOffset", true);
            go.SetActive(true);
            // On activation x 0.51 snaps to 0.53125, y 0.2 (3.2 pixels) snaps to the 3.5 centre,
            // 0.21875, and z is set to 0. The component is then expected to disable itself.
            Assert.Equal(new Vector3(0.53125f, 0.21875f, 0), go.transform.position);
            Assert.False(snapped.enabled);
        }

        [Fact]
        public void IntervalTriggerDetector_TicksOncePerCooldownPerCollider()
        {
            TestHost.NewScene();
            var zone = TestHost.Build<DamageZone>("Zone");
            var ticks = new List<(Collider2D, Hurtable)>();
            var withoutComponent = new List<Collider2D>();
            zone.TickedEvent.AddListener(args => ticks.Add((args.GetCollider(), args.GetData())));
            zone.ComponentNullEvent.AddListener(withoutComponent.Add);
            GameObject body = new GameObject("Body");
            var collider = body.AddComponent<Collider2D>();
            var hurtable = body.AddComponent<Hurtable>();

            // Entering, then staying 0.15 s later, is expected to produce exactly one tick in all.
            zone.SendMessage("OnTriggerEnter2D", collider);
            TestHost.Frame(0.15f);
            zone.SendMessage("OnTriggerStay2D", collider);
            Assert.Single(ticks);
            // After 0.3 s in total a further stay yields a second tick, each tick carrying the
            // collider and its Hurtable.
            TestHost.Frame(0.15f);
            zone.SendMessage("OnTriggerStay2D", collider);
            Assert.Equal(new[] { (collider, hurtable), (collider, hurtable) }, ticks);

            // After the collider exits, a direct TryTrigger followed by a 0.3 s frame is expected
            // to add no tick.
            zone.SendMessage("OnTriggerExit2D", collider);
            zone.TryTrigger(collider);
            TestHost.Frame(0.3f);
            Assert.Equal(2, ticks.Count);
            zone.SendMessage("OnTriggerExit2D", collider);
            TestHost.Frame(0.1f);
            // With Valid false the entry is refused, so the count stays at two.
            hurtable.Valid = false;
            zone.SendMessage("OnTriggerEnter2D", collider);
            Assert.Equal(2, ticks.Count);
            hurtable.Valid = true;
            // Two entries in a row with Valid restored add only one tick.
            zone.SendMessage("OnTriggerEnter2D", collider);
            zone.SendMessage("OnTriggerEnter2D", collider);
            Assert.Equal(3, ticks.Count);

            // A collider whose object has no Hurtable goes to ComponentNullEvent instead of
            // ticking.
            Collider2D bare = new GameObject("Bare").AddComponent<Collider2D>();
            zone.TryTrigger(bare);
            Assert.Equal(new[] { bare }, withoutComponent);
        }

        [Fact]
        public void GenericEvent_LogsAThrowingListenerAndStillCallsTheOthers()
        {
            TestHost.NewScene();
            var fadeEvent = new GenericEvent<int>();
            var seen = new List<int>();
            System.Action<int> removed = i => seen.Add(-i);
            // The first listener throws, and the asserts expect its exception to be logged as
            // "boom". The later listener still receives 3 and the removed one never runs, so seen
            // holds only 3.
            fadeEvent.AddListener(i => throw new System.InvalidOperationException("boom"));
            fadeEvent.AddListener(seen.Add);
            fadeEvent.AddListener(removed);
            fadeEvent.RemoveListener(removed);
            fadeEvent.InvokeEvent(3);
            Assert.Equal(new[] { 3 }, seen);
            Assert.True(TestHost.Logged(LogType.Exception, "boom"));
        }

        /// <summary>
        /// Builds a fade on an inactive object with its own CanvasGroup, a linear 0 to 1 alpha
        /// curve and a 1 s duration, applies any extra field overrides, then activates it.
        /// </summary>
        private static CanvasGroupFade BuildFade(params (string, object)[] fields)
        {
            GameObject go = new GameObject("Fade");
            go.SetActive(false);
            var fade = go.AddComponent<CanvasGroupFade>();
            EngineHost.SetField(fade, "_group", go.AddComponent<CanvasGroup>());
            EngineHost.SetField(fade, "_alphaCurve", AnimationCurve.Linear(0, 0, 1, 1));
            EngineHost.SetField(fade, "_time", 1f);
            foreach ((string field, object value) in fields)
                EngineHost.SetField(fade, field, value);
            go.SetActive(true);
            return fade;
        }

        [Fact]
        public void CanvasGroupFade_FadesAlongItsCurveInUnscaledTime()
        {
            TestHost.NewScene();
            CanvasGroupFade fade = BuildFade();
            CanvasGroup group = fade.GetComponent<CanvasGroup>();
            var updates = new List<float>();
            int completed = 0;
            fade.FadingUpdateEvent.AddListener(args => updates.Add(args.T));
            fade.FadingCompletedEvent.AddListener(args => completed++);

            // With timeScale at 0, two 0.25 s frames still move alpha to 0.5, so the fade runs on
            // unscaled time.
            Time.timeScale = 0f;
            TestHost.Frame(0.25f);
            TestHost.Frame(0.25f);
            Time.timeScale = 1f;
            Assert.Equal(0.5f, group.alpha);
            // After reversing, T keeps rising to 0.75 while alpha drops to 0.25, which matches the
            // curve read at 1 - T.
            fade.SetReverse(true);
            TestHost.Frame(0.25f);
            Assert.Equal(0.25f, group.alpha);
            for (int i = 0; i < 3; i++)
                TestHost.Frame(0.25f);
            // There are six frames in all, yet only four updates and one completion. The fade
            // stops at T = 1 with alpha 0 and reports nothing after that.
            Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, updates);
            Assert.Equal((1, false, 0f), (completed, fade.IsRunning, group.alpha));

            // A reset while reversed puts alpha at the reversed start, 1. FadeInstantOut going
            // forward also leaves alpha at 1 and the fade stopped.
            fade.ResetFade();
            Assert.Equal(1f, group.alpha);
            fade.SetReverse(false);
            fade.FadeInstantOut();
            Assert.Equal((1f, false), (group.alpha, fade.IsRunning));

            CanvasGroupFade destroyed = BuildFade(("_destroyOnEnd", true));
            CanvasGroupFade looped = BuildFade(("_isLooped", true), ("_isRndTime", true), ("_minTime", 4f), ("_maxTime", 4f));
            CanvasGroupFade onEnable = BuildFade(("_onAwake", false), ("_onEnable", true));
            // Four 0.25 s frames make up the 1 s duration, so the fade with _destroyOnEnd is gone.
            // The looped one has its random time fixed at 4 s by equal bounds, so it is only at 1
            // / 4 = 0.25 and still running.
            for (int i = 0; i < 4; i++)
                TestHost.Frame(0.25f);
            Assert.True(destroyed == null);
            Assert.Equal((0.25f, true), (looped.GetComponent<CanvasGroup>().alpha, looped.IsRunning));

            // The onEnable fade would have finished after its first second. Alpha 0.25 and
            // running, one frame after this off-and-on, means it started again when re-enabled.
            onEnable.gameObject.SetActive(false);
            onEnable.gameObject.SetActive(true);
            TestHost.Frame(0.25f);
            Assert.Equal((0.25f, true), (onEnable.GetComponent<CanvasGroup>().alpha, onEnable.IsRunning));
        }

        /// <summary>
        /// Builds an inactive object whose grey (0.5, 0.5, 0.5, 1) renderer is driven by an opaque
        /// red-to-blue gradient, with the end target defaulting to the object itself, then
        /// activates it.
        /// </summary>
        private static (SpriteRendererGradientAnimation, SpriteRenderer) BuildGradient(SpriteRendererGradientAnimation.EMode mode, SpriteRendererGradientAnimation.EEndMode endMode, bool overrideColor, GameObject endTarget = null)
        {
            GameObject go = new GameObject("Gradient");
            go.SetActive(false);
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.color = new Color(0.5f, 0.5f, 0.5f, 1);
            var animation = go.AddComponent<SpriteRendererGradientAnimation>();
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
            EngineHost.SetField(animation, "_gradient", gradient);
            EngineHost.SetField(animation, "_mode", mode);
            EngineHost.SetField(animation, "_endMode", endMode);
            EngineHost.SetField(animation, "_overrideColor", overrideColor);
            EngineHost.SetField(animation, "_endTarget", endTarget ?? go);
            EngineHost.SetField(animation, "_spriteRenderers", new List<SpriteRenderer> { renderer });
            go.SetActive(true);
            return (animation, renderer);
        }

        [Fact]
        public void SpriteRendererGradientAnimation_PlaysOncePingPongAndRepeat()
        {
            TestHost.NewScene();
            var (once, onceRenderer) = BuildGradient(SpriteRendererGradientAnimation.EMode.Once, SpriteRendererGradientAnimation.EEndMode.Stop, true);
            var (pingPong, pingPongRenderer) = BuildGradient(SpriteRendererGradientAnimation.EMode.PingPong, SpriteRendererGradientAnimation.EEndMode.Nothing, true);
            var (repeat, repeatRenderer) = BuildGradient(SpriteRendererGradientAnimation.EMode.Repeat, SpriteRendererGradientAnimation.EEndMode.Nothing, false);
            // With override the start colour is plain red. Without it the gradient is multiplied
            // by the renderer's grey, so red becomes (1 * 0.5, 0, 0, 1 * 1) = (0.5, 0, 0, 1).
            Assert.Equal((Color.red, new Color(0.5f, 0, 0, 1)), (onceRenderer.color, repeatRenderer.color));

            // Half way through a 1 s run, Once shows the midpoint (0.5, 0, 0.5, 1).
            TestHost.Frame(0.5f);
            Assert.Equal(new Color(0.5f, 0, 0.5f, 1), onceRenderer.color);
            // At 1.5 s Once holds blue, and Repeat has wrapped to its midpoint times grey, (0.25,
            // 0, 0.25, 1). PingPong, on its way back, is at the midpoint too.
            TestHost.Frame(0.5f);
            TestHost.Frame(0.5f);
            Assert.Equal((Color.blue, new Color(0.25f, 0, 0.25f, 1)), (onceRenderer.color, repeatRenderer.color));
            Assert.Equal(new Color(0.5f, 0, 0.5f, 1), pingPongRenderer.color);
            // At 1.75 s PingPong is a quarter of the way from red: (0.75, 0, 0.25, 1).
            TestHost.Frame(0.25f);
            Assert.Equal((Color.blue, new Color(0.75f, 0, 0.25f, 1)), (onceRenderer.color, pingPongRenderer.color));

            // Calling Play twice restarts Repeat at its start colour, red times grey.
            repeat.Play();
            repeat.Play();
            Assert.Equal(new Color(0.5f, 0, 0, 1), repeatRenderer.color);

            // A single 1 s frame ends both Once runs. The Deactivate one switches off the separate
            // target, and the Destroy one's component is expected to be gone.
            GameObject target = new GameObject("Target");
            BuildGradient(SpriteRendererGradientAnimation.EMode.Once, SpriteRendererGradientAnimation.EEndMode.Deactivate, true, target);
            var (destroyed, _) = BuildGradient(SpriteRendererGradientAnimation.EMode.Once, SpriteRendererGradientAnimation.EEndMode.Destroy, true);
            TestHost.Frame(1f);
            Assert.False(target.activeSelf);
            Assert.True(destroyed == null);
        }

        /// <summary>
        /// Reads a renderer's current property block and returns the colour stored under the given
        /// name.
        /// </summary>
        private static Color BlockColor(SpriteRenderer renderer, string name)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block.GetColor(name);
        }

        [Fact]
        public void SelteVanSpriteRenderer_WritesOverrideOutlineAndWaterIntoEachBlock()
        {
            // Runs with playMode false; activation is expected to write the override and outline
            // colours into the block of every renderer in the list.
            TestHost.NewScene(playMode: false);
            var renderers = new List<SpriteRenderer> { new GameObject("A").AddComponent<SpriteRenderer>(), new GameObject("B").AddComponent<SpriteRenderer>() };
            GameObject go = new GameObject("SelteVan");
            go.transform.position = new Vector3(2, 3, 0);
            go.SetActive(false);
            var selteVan = go.AddComponent<SelteVan_SpriteRenderer>();
            EngineHost.SetField(selteVan, "_spriteRenderers", renderers);
            EngineHost.SetField(selteVan, "_overrideColor", Color.red);
            EngineHost.SetField(selteVan, "_outlineColor", new Color(0, 0, 1, 0));
            EngineHost.SetField(selteVan, "_waterDensity", 2f);
            EngineHost.SetField(selteVan, "_waterDepth", 3f);
            go.SetActive(true);

            // A colour with zero alpha is expected to be written as (1, 1, 1, 0), so the outline
            // (0, 0, 1, 0) reads back as this value.
            var clear = new Color(1, 1, 1, 0);
            Assert.All(renderers, r => Assert.Equal((Color.red, clear), (BlockColor(r, "_OverrideColor"), BlockColor(r, "_OutlineColor"))));
            go.transform.position = new Vector3(5, 6, 0);
            TestHost.Frame();
            var block = new MaterialPropertyBlock();
            renderers[1].GetPropertyBlock(block);
            // _WaterPosData holds the object's current x and y, then depth and density: (5, 6, 3,
            // 2). The move is picked up by the next frame.
            Assert.Equal(new Vector4(5, 6, 3, 2), block.GetVector("_WaterPosData"));

            selteVan.OutlineColor = Color.green;
            Assert.Equal(Color.green, BlockColor(renderers[0], "_OutlineColor"));
            selteVan.OverrideColor = new Color(0.2f, 0.2f, 0.2f, 0);
            Assert.Equal(clear, BlockColor(renderers[0], "_OverrideColor"));
            // SetWaterParams(0, 1) is expected to leave an all-zero vector in the block.
            selteVan.SetWaterParams(0, 1);
            renderers[0].GetPropertyBlock(block);
            Assert.Equal(Vector4.zero, block.GetVector("_WaterPosData"));

            // Disabling the component is expected to clear both colours on every renderer, even
            // though red was just set as the override.
            selteVan.OverrideColor = Color.red;
            selteVan.enabled = false;
            Assert.All(renderers, r => Assert.Equal((clear, clear), (BlockColor(r, "_OverrideColor"), BlockColor(r, "_OutlineColor"))));
        }

        [Fact]
        public void ColorCurveAndCameraComponents_ApplyTheirReferences()
        {
            TestHost.NewScene();
            var colorReference = ScriptableObject.CreateInstance<ColorReference>();
            EngineHost.SetField(colorReference, "_color", Color.green);
            var renderers = new[] { new GameObject("A").AddComponent<SpriteRenderer>(), new GameObject("B").AddComponent<SpriteRenderer>() };
            // With _applyOnAwake, the reference's green is expected on every listed renderer right
            // after the object is built.
            TestHost.Build<ApplyColorReference_Sprite>("Apply", ("_colorReference", colorReference), ("_renderers", renderers), ("_applyOnAwake", true));
            Assert.All(renderers, r => Assert.Equal(Color.green, r.color));

            var curveReference = ScriptableObject.CreateInstance<AnimationCurveReference>();
            // The curve runs linearly from (0, 0) to (2, 4), so it gives 2 at time 1.
            EngineHost.SetField(curveReference, "_animationCurve", AnimationCurve.Linear(0, 0, 2, 4));
            Assert.Equal(2f, curveReference.Evaluate(1));

            var meshRenderer = new GameObject("Mesh").AddComponent<MeshRenderer>();
            // The order component copies its layer name and order to the mesh renderer and reports
            // them back.
            var order = TestHost.Build<MeshRendererOrder>("Order", ("_meshRenderer", meshRenderer), ("_sortingLayer", "Front"), ("_sortingOrder", 4));
            Assert.Equal((4, "Front", 4), (meshRenderer.sortingOrder, meshRenderer.sortingLayerName, order.GetSortingOrder()));
            Assert.Equal(SortingLayer.NameToID("Front"), order.GetSortingLayerId());

            var tracked = new GameObject("Tracked").AddComponent<Camera>();
            tracked.orthographicSize = 7;
            var keep = TestHost.Build<KeepCamSize>("Keep", ("trackedCam", tracked));
            // myCam is pointed at the keeping object's own camera; after one frame it is expected
            // to carry the tracked size 7.
            EngineHost.SetField(keep, "myCam", keep.GetComponent<Camera>());
            TestHost.Frame();
            Assert.Equal(7f, keep.GetComponent<Camera>().orthographicSize);

            // With an 8 by 4 screen, activation gives the camera a RenderTexture named RenderTex
            // of that size.
            Screen.SetResolution(8, 4, false);
            GameObject camObject = new GameObject("CamToTexture");
            camObject.SetActive(false);
            var toTexture = camObject.AddComponent<CamToTexture>();
            EngineHost.SetField(toTexture, "_cam", camObject.GetComponent<Camera>());
            camObject.SetActive(true);
            RenderTexture first = camObject.GetComponent<Camera>().targetTexture;
            Assert.Equal(("RenderTex", 8, 4), (first.name, first.width, first.height));
            // After the resolution changes to 6 by 2, one frame is expected to swap in a new
            // texture of that size and destroy the first.
            Screen.SetResolution(6, 2, false);
            TestHost.Frame();
            RenderTexture second = camObject.GetComponent<Camera>().targetTexture;
            Assert.Equal((6, 2), (second.width, second.height));
            Assert.True(first == null);
            // Disabling the component clears the camera's target and destroys the second texture
            // by the next frame.
            toTexture.enabled = false;
            TestHost.Frame();
            Assert.True(camObject.GetComponent<Camera>().targetTexture == null && second == null);
        }

        [Fact]
        public void EditModeReset_FillsCameraAndRendererReferences()
        {
            // In edit mode nothing is assigned by hand. The keeper is a child of a size 8 camera,
            // and the fade's object carries a CanvasGroup.
            TestHost.NewScene(playMode: false);
            var parentCam = new GameObject("Parent").AddComponent<Camera>();
            parentCam.orthographicSize = 8;
            var keepObject = new GameObject("Keep");
            keepObject.transform.SetParent(parentCam.transform);
            var keep = keepObject.AddComponent<KeepCamSize>();
            var gradient = new GameObject("Gradient");
            var renderer = gradient.AddComponent<SpriteRenderer>();
            gradient.AddComponent<SpriteRendererGradientAnimation>();
            var fade = new GameObject("Fade");
            var group = fade.AddComponent<CanvasGroup>();
            // ResetFade is expected to find the sibling CanvasGroup and set it to the start alpha,
            // 0.
            fade.AddComponent<CanvasGroupFade>().ResetFade();
            Assert.Equal(0f, group.alpha);
            // After a frame the keeper is expected to have copied the parent camera's size 8 over
            // the 5 set here.
            keep.GetComponent<Camera>().orthographicSize = 5;
            TestHost.Frame();
            Assert.Equal(8f, keep.GetComponent<Camera>().orthographicSize);
        }
    }
}
