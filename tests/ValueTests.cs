/*
 * Unit tests for modifiable values, an undo-style history, frame/second and range conversions,
 * math, string and collection helpers, weighted random picking, HSV colour matrices, and Unity
 * GameObject, Transform and Animator extensions. Tests that need an engine scene first call
 * TestHost.NewScene, advance time with TestHost.Frame, and check expected warnings or errors
 * through TestHost.Logged. Each case asserts worked values, so the expected numbers below document
 * the rules the helpers follow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CustomFramework.Tests
{
    /// <summary>
    /// Minimal IRandWeighted element whose SetRandChance keeps only the accumulated chance, so the
    /// tests can read Accum after CalcWeights.
    /// </summary>
    public class Weighted : IRandWeighted
    {
        public string Name;
        public float Weight;
        public float Accum;

        public float GetRandWeight() => Weight;
        public float GetRandAccumChance() => Accum;
        public void SetRandChance(float accumChance, float chance) => Accum = accumChance;
    }

    public class ValueTests
    {
        [Fact]
        public void ModifiableFloat_AddsThenMultipliesItsModifiers()
        {
            // Base 10, +2, then ×1.5 gives (10+2)·1.5 = 18, so Add modifiers are summed before
            // Mult modifiers scale the result.
            var value = new ModifiableFloat(10);
            ModifiableFloat.Modifier add = value.AddNewModifier(2, ModifiableFloat.Mode.Add);
            ModifiableFloat.Modifier mult = value.AddNewModifier(1.5f, ModifiableFloat.Mode.Mult);
            Assert.Equal((18f, 2u), (value.GetFinalValue(), value.ModifierCount));

            // Changing the add modifier to 4 gives (10+4)·1.5 = 21.
            Assert.True(value.TrySetValue(add, 4));
            Assert.Equal(21f, value.GetFinalValue());
            // The second removal of the same handle is a no-op. Once removed, the handle reports
            // invalid and the value drops to 10+4 = 14.
            value.RemoveModifier(mult);
            value.RemoveModifier(mult);
            Assert.Equal((14f, 1u, false), (value.GetFinalValue(), value.ModifierCount, ModifiableFloat.Modifier.IsValid(mult)));
            // The base becomes 20, then 21. The remaining +4 modifier gives 25.
            value.BaseValue = 20;
            value.IncreaseBaseValue(1);
            Assert.Equal(25f, value.GetFinalValue());

            // Init drops every modifier and keeps the base of 21. Old handles can no longer be
            // set.
            value.Init();
            Assert.Equal(21f, value.GetFinalValue());
            Assert.False(value.TrySetValue(add, 1));

            // Adding a new modifier does not make the stale handle usable again.
            value.AddNewModifier(5, ModifiableFloat.Mode.Add);
            Assert.False(value.TrySetValue(add, 1));
            // After the JSON round trip, BaseValue and the final value are both 21, so the +5
            // modifier is not carried by serialization.
            var loaded = JsonUtility.FromJson<ModifiableFloat>(JsonUtility.ToJson(value));
            Assert.Equal((21f, 21f), (loaded.BaseValue, loaded.GetFinalValue()));
            // The deserialized copy is re-initialised before new modifiers are added to it.
            loaded.Init();
            Assert.True(ModifiableFloat.Modifier.IsValid(loaded.AddNewModifier(1, ModifiableFloat.Mode.Add)));
        }

        [Fact]
        public void DataHistory_StepsBackAndForwardAndDropsTheFutureOnAdd()
        {
            var history = new DataHistory<string>();
            Assert.False(history.HasCurrentData());
            history.AddData("A");
            history.AddData("B");
            history.AddData("C");
            // From C, the first step goes back to B, the second to A, and the third stays at A
            // because nothing precedes it.
            history.Backward();
            history.Backward();
            history.Backward();
            Assert.Equal(("A", false, true), (history.GetCurrentData(), history.CanBack(), history.CanForward()));
            history.Forward();
            Assert.Equal("B", history.GetCurrentData());

            // Adding while positioned at B discards C, so D becomes current with nothing ahead.
            history.AddData("D");
            Assert.Equal(("D", false), (history.GetCurrentData(), history.CanForward()));
            // GetRecent returns the newest n entries oldest-first. When n exceeds the count it
            // returns the whole history.
            Assert.Equal(new[] { "B", "D" }, history.GetRecent(2));
            Assert.Equal(new[] { "A", "B", "D" }, history.GetRecent(10));
        }

        [Fact]
        public void FrameFloatAndIntRange_ConvertAndInterpolate()
        {
            // 0.5 s becomes 30 frames and 90 frames becomes 1.5 s, which matches 60 frames per
            // second.
            Assert.Equal(30f, FrameFloat.FromSeconds(0.5f).GetFrameValue());
            Assert.Equal(1.5f, FrameFloat.FromFrames(90).Seconds);

            var range = new IntRange(0, 10);
            // 0.95·10 = 9.5 yields 9, so interpolation truncates instead of rounding.
            Assert.Equal((9, 10, 0), (range.GetInterpolated(0.95f), range.GetInterpolated(1), range.GetInterpolated(0)));
            // 20 lies beyond the range, and the inverse clamps it to 1.
            Assert.Equal((0.5f, 1f), (range.InverseInterpolation(5), range.InverseInterpolation(20)));
            Assert.InRange(range.GetRandVal(), 0, 10);
        }

        [Fact]
        public void MathfUtilityStringAndCollectionExtensions()
        {
            // Matches a quadratic Bezier at t = 0.5 with a middle control point of 1: 2·0.5·0.5·1
            // = 0.5.
            Assert.Equal(0.5f, MathfUtility.BezierSimple(0, 1, 0, 0.5f));
            // With 4 steps the grid is 0.25, and 0.37 snaps down to 0.25.
            Assert.Equal(0.25f, MathfUtility.Discretize(0.37f, 4));
            // The result is a non-negative remainder: -1 mod 3 gives 2, where C# % would give -1.
            Assert.Equal(2f, MathfUtility.FloatMod(-1, 3));
            // kitten→sitting needs 3 edits. An empty string against "abc" needs 3 inserts. Null is
            // treated like an empty string, giving 0.
            Assert.Equal((3, 3, 0), (MathfUtility.ComputeLevenshteinDistance("kitten", "sitting"), MathfUtility.ComputeLevenshteinDistance("", "abc"), MathfUtility.ComputeLevenshteinDistance(null, "")));

            // With true, one extra character after the index is skipped. An index equal to the
            // length yields an empty string.
            Assert.Equal(("cdef", "def", ""), ("abcdef".RemainingFrom(2, false), "abcdef".RemainingFrom(2, true), "abcdef".RemainingFrom(6, false)));
            Assert.True(StringExtensions.Contains("test", "TE", System.StringComparison.OrdinalIgnoreCase));
            // A null source returns false instead of throwing.
            Assert.False(StringExtensions.Contains(null, "a", System.StringComparison.Ordinal));

            // The preset 99 shows that SelectNonAlloc clears the ref list before filling it.
            var result = new List<int> { 99 };
            new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }.SelectNonAlloc(ref result, pair => pair.Value * 10);
            Assert.Equal(new[] { 10, 20 }, result);
            // An empty list passes All vacuously and fails Any.
            Assert.True(new List<int>().AllNonAlloc(i => false));
            Assert.False(result.AllNonAlloc(i => i < 15));
            Assert.True(result.AnyNonAlloc(i => i > 15));
            Assert.False(new List<int>().AnyNonAlloc(i => true));
            // The non-generic ICollection overload only checks whether the collection holds any
            // elements.
            Assert.True(((System.Collections.ICollection)result).AnyNonAlloc());
        }

        [Fact]
        public void RandUtility_PicksByCumulativeWeight()
        {
            TestHost.NewScene();
            // Weights 1, 1 and 2 sum to 4, giving cumulative chances 0.25, 0.5 and 1.
            var elements = new List<Weighted> { new Weighted { Name = "a", Weight = 1 }, new Weighted { Name = "b", Weight = 1 }, new Weighted { Name = "c", Weight = 2 } };
            elements.CalcWeights();
            Assert.Equal(new[] { 0.25f, 0.5f, 1f }, elements.Select(e => e.Accum));

            Weighted picked = null;
            // 0.3 lies in (0.25, 0.5], which picks b.
            Assert.True(elements.GetRandWeighted(ref picked, 0.3f));
            Assert.Equal("b", picked.Name);
            // 1.2 is outside [0, 1]: a warning is logged and the last element is still returned.
            Assert.True(elements.GetRandWeighted(ref picked, 1.2f));
            Assert.Equal("c", picked.Name);
            Assert.True(TestHost.Logged(LogType.Warning, "Chance was not in interval"));

            // Filtering out a leaves b and c with weights 1 and 2, giving cumulative 1/3 and 1.
            // 0.2 ≤ 1/3 picks b.
            Assert.True(elements.GetRandWeightedWhere(ref picked, 0.2f, e => e.Name != "a"));
            Assert.Equal("b", picked.Name);
            // A single remaining element is picked for any chance.
            Assert.True(elements.GetRandWeightedWhere(ref picked, 0.9f, e => e.Name == "a"));
            Assert.Equal("a", picked.Name);
            // Filtered picks leave the stored cumulative chances of the full list unchanged.
            Assert.Equal(new[] { 0.25f, 0.5f, 1f }, elements.Select(e => e.Accum));
            Assert.False(elements.GetRandWeightedWhere(ref picked, 0.2f, e => false));
            Assert.True(TestHost.Logged(LogType.Warning, "Filtering removed all elements"));

            // Accum is still 0 because CalcWeights never ran, so the pick fails with a warning.
            // The following null-list call only logs.
            var unweighted = new List<Weighted> { new Weighted { Weight = 1 } };
            Assert.False(unweighted.GetRandWeighted(ref picked, 0.5f));
            Assert.True(TestHost.Logged(LogType.Warning, "Are the weights calculated?"));
            ((List<Weighted>)null).CalcWeights();
            Assert.True(TestHost.Logged(LogType.Warning, "List was null"));
        }

        [Fact]
        public void ColorUtil_BuildsHsvMatricesAndComparesColours()
        {
            // Hue 0, saturation 1 and value 1 give an identity colour block, checked to 2
            // decimals.
            Matrix4x4 identity = ColorUtil.HSVTransform(0, 1, 1);
            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 3; column++)
                    Assert.Equal(row == column ? 1f : 0f, identity[row, column], 2);
            }
            // With saturation 0 and value 0.5, each row holds one luma weight halved, e.g.
            // 0.587·0.5 = 0.2935, and that row repeats it across all its columns.
            Matrix4x4 grey = ColorUtil.HSVTransform(90, 0, 0.5f);
            Assert.Equal((0.1495f, 0.2935f, 0.057f), (grey[0, 0], grey[1, 0], grey[2, 0]));
            Assert.Equal(grey[1, 0], grey[1, 2]);

            Color red = Color.red;
            // Alpharized returns a copy, so red keeps alpha 1.
            Assert.Equal(new Color(1, 0, 0, 0.5f), red.Alpharized(0.5f));
            Assert.Equal(1f, red.a);
            // Black to white over RGB is 1+1+1 = 3. Clear to white including alpha adds 1 more,
            // giving 4.
            Assert.Equal(3f, ColorUtil.DistanceSquared(Color.black, Color.white, false));
            Assert.Equal(4f, ColorUtil.DistanceSquared(Color.clear, Color.white, true));
        }

        [Fact]
        public void UnityExtensions_DestroyChildrenInPlayAndEditMode()
        {
            TestHost.NewScene();
            Transform parent = new GameObject("Parent").transform;
            var children = new[] { new GameObject("A"), new GameObject("B") };
            foreach (GameObject child in children)
                child.transform.SetParent(parent);
            // In play mode, destruction is deferred until the frame ends, so both children remain
            // until TestHost.Frame.
            parent.DestroyAllChildren();
            Assert.Equal(2, parent.childCount);
            TestHost.Frame();
            Assert.True(parent.childCount == 0 && children[0] == null && children[1] == null);

            // In edit mode the children are removed immediately.
            TestHost.NewScene(playMode: false);
            parent = new GameObject("Parent").transform;
            new GameObject("A").transform.SetParent(parent);
            new GameObject("B").transform.SetParent(parent);
            parent.DestroyAllChildren();
            Assert.Equal(0, parent.childCount);

            ((Transform)null).DestroyAllChildren();
            Assert.True(TestHost.Logged(LogType.Error, "Transform was null"));
        }

        [Fact]
        public void UnityExtensions_HierarchyRectsActivationAndLookups()
        {
            TestHost.NewScene();
            Random.InitState(3);
            Assert.Contains(new List<int> { 4, 5, 6 }.GetRandomElement(), new[] { 4, 5, 6 });
            Assert.Equal("x", new[] { "x" }.GetRandomElement());

            GameObject root = new GameObject("Root");
            GameObject leaf = new GameObject("Leaf");
            leaf.transform.SetParent(root.transform);
            // A scene object gets the suffix "(Test)", and the context is the object itself.
            leaf.transform.GetHierarchyInfo(out string path, out GameObject context);
            Assert.Equal(("Root/Leaf(Test)", leaf), (path, context));
            GameObject prefab = EngineHost.CreatePrefab("Prefab");
            new GameObject("Part").transform.SetParent(prefab.transform);
            prefab.transform.GetChild(0).GetHierarchyInfo(out path, out context);
            // A prefab child gets the suffix "(Prefab)", and the context is the prefab root.
            Assert.Equal(("Prefab/Part(Prefab)", prefab), (path, context));
            ((Transform)null).GetHierarchyInfo(out path, out context);
            Assert.Equal("-null", path);

            // Root spans -1..1. The far renderer spans x 4..6 and y 3..7. Their union is
            // (-1,-1)–(6,7), and z is ignored.
            root.AddComponent<SpriteRenderer>().bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(2, 2, 2));
            var far = leaf.AddComponent<SpriteRenderer>();
            far.bounds = new Bounds(new Vector3(5, 5, 9), new Vector3(2, 4, 0));
            Assert.Equal(Rect.MinMaxRect(-1, -1, 6, 7), root.CalcRendererRect());
            Assert.Equal(Rect.MinMaxRect(-1, -1, 1, 1), root.CalcRendererRect(r => r != far));

            // Toggle flips the current state. Activate on an already active object leaves it
            // active.
            leaf.SetActive(EGameObjectActivation.Deactivate);
            Assert.False(leaf.activeSelf);
            leaf.SetActive(EGameObjectActivation.Toggle);
            Assert.True(leaf.activeSelf);
            leaf.SetActive(EGameObjectActivation.Activate);
            Assert.True(leaf.activeSelf);
            ((GameObject)null).SetActive(EGameObjectActivation.Toggle);
            Assert.True(TestHost.Logged(LogType.Error, "Given GameObject was null"));

            // The component on the object itself wins. After it is destroyed, the parent's
            // component is found, and null is returned when neither object has one.
            Assert.Same(far, leaf.GetComponentHereOrInParent<SpriteRenderer>());
            Object.DestroyImmediate(far);
            Assert.Same(root.GetComponent<SpriteRenderer>(), leaf.GetComponentHereOrInParent<SpriteRenderer>());
            Assert.Null(root.GetComponentHereOrInParent<CanvasGroup>());

            // A null object gives "-null-". The destroyed renderer compares equal to null, so the
            // given fallback "none" is used.
            Assert.Equal(("-null-", "none", "Root"), (((Object)null).GetNameStringSafe(), far.GetNameStringSafe("none"), root.GetNameStringSafe()));
            Assert.Equal(0.5f, AnimationCurve.Linear(0, 0, 1, 1).GetMedian(), 2);
        }

        [Fact]
        public void UnityExtensions_AnimatorAutoUpdateUsesItsUpdateModesDelta()
        {
            TestHost.NewScene();
            // One 0.1 s frame at time scale 0.5 gives a scaled delta of 0.05 and an unscaled delta
            // of 0.1. Restoring the scale afterwards does not change that frame's deltas.
            Time.timeScale = 0.5f;
            TestHost.Frame(0.1f);
            Time.timeScale = 1f;
            var animators = new[] { AnimatorUpdateMode.Normal, AnimatorUpdateMode.AnimatePhysics, AnimatorUpdateMode.UnscaledTime, (AnimatorUpdateMode)7 }.Select(mode =>
            {
                var animator = new GameObject("Animator").AddComponent<Animator>();
                animator.updateMode = mode;
                animator.AutoUpdate();
                return animator.UpdatedTime;
            }).ToArray();
            // AnimatePhysics advances by the 0.02 fixed step. The unknown mode 7 advances by 0 and
            // logs an error.
            Assert.Equal(new[] { 0.05f, 0.02f, 0.1f, 0f }, animators);
            Assert.True(TestHost.Logged(LogType.Error, "Unknown enum for AnimatorUpdateMode"));
        }

        [Fact]
        public void TransformExtensions2D_TurnsToDirectionsAndMovesInXY()
        {
            TestHost.NewScene();
            Transform parent = new GameObject("Parent").transform;
            parent.SetRotation2D(30);
            Transform t = new GameObject("T").transform;
            t.SetParent(parent);

            // With the parent at 30°, facing world up is 90°, so the local angle is 90−30 = 60.
            t.SetRotation2D(new Vector2(0, 1));
            Assert.Equal((90f, 60f), (t.GetRotation2D(), t.GetLocalRotation2D()), new FloatPairComparer());
            // Facing down reports 270 rather than -90, so angles come back in [0, 360).
            t.SetRotation2D(new Vector2(0, -1));
            Assert.Equal(270f, t.GetRotation2D(), 3);
            // Local facing left is 180, and adding the parent's 30 gives a world angle of 210.
            t.SetLocalRotation2D(new Vector2(-1, 0));
            Assert.Equal((180f, 210f), (t.GetLocalRotation2D(), t.GetRotation2D()), new FloatPairComparer());
            t.SetLocalRotation2D(-90);
            Assert.Equal(270f, t.GetLocalRotation2D(), 3);

            parent.SetRotation2D(0);
            parent.position = new Vector3(1, 1, 5);
            // The world x and y are set while z ends at 0 despite the parent's z of 5. The local
            // position is (3,4)−(1,1) = (2,3).
            t.SetPos2(new Vector2(3, 4));
            Assert.Equal((new Vector3(3, 4, 0), new Vector2(2, 3)), (t.position, t.GetLocalPos2()));
            // A world move of (1,1) gives (4,5). A local move of (1,0) under the unrotated parent
            // then gives (5,5).
            t.MovePos2(new Vector2(1, 1));
            t.MoveLocalPos2(new Vector2(1, 0));
            Assert.Equal(new Vector3(5, 5, 0), t.position);
            // Local (1,1) under the parent at (1,1) is world (2,2), with local z 0.
            t.SetLocalPos2(new Vector2(1, 1));
            Assert.Equal((new Vector2(2, 2), new Vector3(1, 1, 0)), (t.GetPos2(), t.localPosition));
        }

        private class FloatPairComparer : IEqualityComparer<(float, float)>
        {
            /// <summary>
            /// Both items must match within 1e-3. The constant hash makes every pair hash alike, so
            /// Equals always decides.
            /// </summary>
            public bool Equals((float, float) a, (float, float) b) => Mathf.Abs(a.Item1 - b.Item1) < 1e-3f && Mathf.Abs(a.Item2 - b.Item2) < 1e-3f;
            public int GetHashCode((float, float) obj) => 0;
        }
    }
}
