/*
 * Exercises the framework's data and input layers through xUnit facts: input actions from the
 * default group and from a group loaded out of an encrypted file, the MIDALIO2D key-value format
 * with its writer, reader and encryptor, a mutable localization file, CSV tables, binary and JSON
 * class loaders, serialized-field reflection, the generic serialized field and resource path
 * references. The small types at the top are fixtures: save data with load hooks, a field
 * hierarchy for reflection, and a subclass that exposes a protected type list. Every fact that
 * inspects logs calls TestHost.NewScene first. File-based facts work in a fresh temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomFramework.ClassLoading;
using CustomFramework.Editor;
using CustomFramework.InputHandling;
using CustomFramework.MIDALIO2D;
using Sirenix.OdinInspector;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace CustomFramework.Tests
{
    /// <summary>
    /// Fixture whose hooks leave a trace. SavedAs is serialized and captures the file name before
    /// writing. LoadedFrom is only set by AfterLoading, so the class-loader fact can check that
    /// both hooks ran.
    /// </summary>
    [Serializable]
    public class SaveData : ILoadableClass
    {
        public int Score;
        public string SavedAs;
        [NonSerialized] public string LoadedFrom;

        public void BeforeSaving(string basePath, string fileName, string fullPath) => SavedAs = fileName;
        public void AfterLoading(string basePath, string fileName, string fullPath) => LoadedFrom = fullPath;
    }

    /// <summary>
    /// A second saveable type, used to check that a file holding it cannot be loaded into a
    /// SaveData reference.
    /// </summary>
    [Serializable]
    public class OtherData : ILoadableClass
    {
        /// <summary>
        /// Static counter raised by the deserialization callback. The broken-file fact expects it
        /// to stay 0, so loading other.dat as SaveData must fail without deserializing an
        /// OtherData.
        /// </summary>
        public static int Created;

        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context) => Created++;

        public void BeforeSaving(string basePath, string fileName, string fullPath) { }
        public void AfterLoading(string basePath, string fileName, string fullPath) { }
    }

    /// <summary>
    /// The reflection fact expects A and _b to be listed. It expects _hidden (private without
    /// SerializeField) and NotSerialized to be left out.
    /// </summary>
    public class FieldsBase : MonoBehaviour
    {
        public int A;
        [SerializeField] private int _b;
        private int _hidden;
        [NonSerialized] public int NotSerialized;
    }

    /// <summary>
    /// The reflection fact expects _c and D after the base fields and E (internal) to be left out.
    /// That gives the order A, _b, _c, D.
    /// </summary>
    public class FieldsDerived : FieldsBase
    {
        [SerializeField, Range(0, 1)] protected float _c;
        public string D;
        internal int E;
    }

    /// <summary>
    /// Exists only to reach the protected GetTypeList. The four flags go straight to the base
    /// constructor; with (true, false, true, false) the fact expects Bool and Int entries.
    /// </summary>
    public class ExposedGenericField : GenericSerializedField
    {
        public ExposedGenericField(bool b, bool f, bool i, bool s) : base(b, f, i, s)
        {
        }

        /// <summary>
        /// Each entry has display Text ("Bool") and a stored Value ("bool"), and the fact checks
        /// both.
        /// </summary>
        public IList<ValueDropdownItem<string>> Types => GetTypeList();
    }

    public class DataTests
    {
        /// <summary>
        /// A Guid in "N" format (32 hex digits, no hyphens) makes each call's directory unique, so
        /// facts never share files. The directories are not removed here.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cf-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Builds a fresh InputAction and sets its private _actionName through EngineHost.SetField.
        /// Facts create a new instance for each query, so lookups are expected to match by name,
        /// not by instance.
        /// </summary>
        private static InputAction Action(string name)
        {
            var action = ScriptableObject.CreateInstance<InputAction>();
            EngineHost.SetField(action, "_actionName", name);
            return action;
        }

        [Fact]
        public void InputSystem_ReadsTheDefaultGroupAndAnswersForKeysModifiersAndMouse()
        {
            TestHost.NewScene();
            var clicked = new List<string>();
            Action<InputAction> listener = a => clicked.Add(a.ActionName);
            InputSystem.InputEventClicked.AddListener(listener);

            // Space, W and the left mouse button go down in one frame. Jump (Space) and Fire (LMB)
            // register, but Sprint does not, although its localized text is W.
            EngineHost.PressKey(KeyCode.Space);
            EngineHost.PressKey(KeyCode.W);
            EngineHost.PressMouseButton(0);
            TestHost.Frame();
            Assert.True(InputSystem.IsActionClicked(Action("Jump")));
            Assert.True(InputSystem.IsActionClicked("Fire") && InputSystem.IsActionPressed("Fire"));
            Assert.False(InputSystem.IsActionClicked("Sprint"));
            // The listener received only Jump, although Fire was also clicked in this frame.
            Assert.Equal(new[] { "Jump" }, clicked);

            // Adding LeftShift while keys stay held: Jump is no longer "clicked" but still
            // "pressed", and Sprint now counts as pressed.
            EngineHost.PressKey(KeyCode.LeftShift);
            TestHost.Frame();
            Assert.False(InputSystem.IsActionClicked(Action("Jump")));
            // Held keys across a further frame raise no second click event.
            Assert.Single(clicked);
            Assert.True(InputSystem.IsActionPressed(Action("Jump")));
            Assert.True(InputSystem.IsActionPressed("Sprint"));

            // All three inputs released in one frame must report released for both the key-bound
            // and the mouse-bound action.
            EngineHost.ReleaseKey(KeyCode.W);
            EngineHost.ReleaseKey(KeyCode.Space);
            EngineHost.ReleaseMouseButton(0);
            TestHost.Frame();
            Assert.True(InputSystem.IsActionReleased(Action("Jump")) && InputSystem.IsActionReleased("Fire"));
            // W pressed again while LeftShift is still down makes Sprint clicked.
            EngineHost.PressKey(KeyCode.W);
            TestHost.Frame();
            Assert.True(InputSystem.IsActionClicked("Sprint"));
            EngineHost.ReleaseKey(KeyCode.LeftShift);
            EngineHost.ReleaseKey(KeyCode.W);
            TestHost.Frame();
            // InputEventClicked is static, so without removal the listener would keep adding to
            // this list in later facts.
            InputSystem.InputEventClicked.RemoveListener(listener);

            // An unknown action answers false and logs a warning. Its localized text is "-".
            Assert.False(InputSystem.IsActionClicked("Dance"));
            Assert.True(TestHost.Logged(LogType.Warning, "ActionName Dance not found"));
            Assert.Equal(("Space", "LMB", "W", "-"), (InputSystem.GetLocalizedText(Action("Jump")), InputSystem.GetLocalizedText("Fire"), InputSystem.GetLocalizedText("Sprint"), InputSystem.GetLocalizedText("Dance")));
        }

        [Fact]
        public void InputSystem_LoadsAnotherGroupByName()
        {
            TestHost.NewScene();
            string plain = Path.Combine(TempDir(), "plain.txt");
            // Jump gets two bindings, and "Broken" has a value with no key name after "KeyCode".
            // That value should log a parse error instead of aborting the load.
            new MIDALIO2D_Writer().WriteToFile(plain, new[] { new MIDALIO2D_Data("Jump", "KeyCode.Return"), new MIDALIO2D_Data("Jump", "KeyCode.Alpha1"), new MIDALIO2D_Data("Broken", "KeyCode") });
            Ecryptor_J2D.EncryptFile(plain, Path.Combine(Application.streamingAssetsPath, "otherGroup.j2d"));

            InputSystem.LoadCurrentGroupFromFile("otherGroup", false);
            // Alpha1 is the second Jump binding, so a click shows that all bindings are active.
            // The localized text comes from the first one, "Return".
            EngineHost.PressKey(KeyCode.Alpha1);
            TestHost.Frame();
            bool clicked = InputSystem.IsActionClicked("Jump");
            string text = InputSystem.GetLocalizedText("Jump");
            EngineHost.ReleaseKey(KeyCode.Alpha1);
            TestHost.Frame();
            // Restores the default group before any assertion runs, so a failed assertion cannot
            // leave otherGroup loaded for later facts.
            InputSystem.LoadCurrentGroupFromFile("inputDefault", false);

            Assert.True(clicked);
            Assert.Equal("Return", text);
            Assert.True(TestHost.Logged(LogType.Error, "Error while trying to parse KeyCode"));
            Assert.Equal("Space", InputSystem.GetLocalizedText("Jump"));
        }

        [Fact]
        public void Midalio2D_WriterFileReadsBackThroughTheReaderPlainAndEncrypted()
        {
            string dir = TempDir();
            string plain = Path.Combine(dir, "data.txt"), encrypted = Path.Combine(dir, "data.j2d"), decrypted = Path.Combine(dir, "back.txt");
            new MIDALIO2D_Writer().WriteToFile(plain, new[] { new MIDALIO2D_Data("Title", "Hello World"), new MIDALIO2D_Data("Item", "first"), new MIDALIO2D_Data("Item", "second") });
            Ecryptor_J2D.EncryptFile(plain, encrypted);
            Ecryptor_J2D.DecryptFile(encrypted, decrypted);

            // The reader's constructor flag selects plain or encrypted input, and both must yield
            // the same result. Keys appear in first-seen order; repeated keys collect their values
            // in file order.
            foreach (var read in new[] { new MIDALIO2D_Reader(false).ParseFromFile(plain), new MIDALIO2D_Reader(true).ParseFromFile(encrypted) })
            {
                Assert.Equal(new[] { "Title", "Item" }, read.Keys);
                Assert.Equal("Hello World", read["Title"].Single().Value);
                Assert.Equal(new[] { "first", "second" }, read["Item"].Select(d => d.Value));
            }
            // Encryption must change the text, and decryption must restore it exactly.
            Assert.NotEqual(File.ReadAllText(plain), File.ReadAllText(encrypted));
            Assert.Equal(File.ReadAllText(plain), File.ReadAllText(decrypted));
            // The string round trip covers braces and punctuation that the block format itself
            // uses.
            Assert.Equal("?!#{}() abc", Ecryptor_J2D.Decrypt(Ecryptor_J2D.Encrypt("?!#{}() abc")));
        }

        [Fact]
        public void Midalio2D_ReaderTakesTheBlockFormAndLogsLinesThatFitNoForm()
        {
            TestHost.NewScene();
            // Covers the multi-line block form (key, "{", tabbed value, "}") and the inline form
            // "Done { yes }". The blank line is skipped without a log.
            var read = new MIDALIO2D_Reader(false).ParseFromCollection(
                new[] { "Greeting", "{", "\tHello", "}", "", "no braces here", "Stray }", "Done { yes }" },
                new MIDALIO2D_Reader.ContextInfo("lines.txt"));

            Assert.Equal("Hello", read["Greeting"].Single().Value);
            Assert.Equal("yes", read["Done"].Single().Value);
            Assert.Equal(2, read.Count);
            Assert.True(TestHost.Logged(LogType.Error, "line 6 of lines.txt"));
            Assert.True(TestHost.Logged(LogType.Error, "line 7 of lines.txt"));
        }

        [Fact]
        public void MutableLocaFile_GetsSetsDeletesAndWritesBackWhenDirty()
        {
            TestHost.NewScene();
            string path = Path.Combine(TempDir(), "loca.txt");
            File.WriteAllLines(path, new[] { "Hello { Hallo }", "Twice { one }", "Twice { two }" });
            MutableLocaFile loca = MutableLocaFile.LoadFromFile(path);

            Assert.Equal("Hallo", loca.GetLocaValue("Hello"));
            // A missing key and a key with two values both answer "". Only the duplicate logs an
            // error, and it states the count.
            Assert.Equal("", loca.GetLocaValue("Missing"));
            Assert.Equal("", loca.GetLocaValue("Twice"));
            Assert.True(TestHost.Logged(LogType.Error, "Found 2 values for key Twice"));
            // After reads alone, the file still has its three lines.
            loca.WriteIfDirty();
            Assert.Equal(3, File.ReadAllLines(path).Length);

            loca.SetLocaValue("Bye", "Tschuess");
            loca.SetLocaValue("Hello", "Moin");
            Assert.True(loca.IsDirty);
            loca.WriteIfDirty();
            Assert.False(loca.IsDirty);
            // Deleting an absent key does not set IsDirty; deleting a present one does.
            loca.DeleteLocaKey("Missing");
            Assert.False(loca.IsDirty);
            loca.DeleteLocaKey("Twice");
            Assert.True(loca.IsDirty);
            loca.WriteIfDirty();

            MutableLocaFile reloaded = MutableLocaFile.LoadFromFile(path);
            Assert.Equal(("Moin", "Tschuess", ""), (reloaded.GetLocaValue("Hello"), reloaded.GetLocaValue("Bye"), reloaded.GetLocaValue("Twice")));
        }

        [Fact]
        public void CsvFile_WritesAndLoadsLinesWithOrWithoutHeader()
        {
            string path = Path.Combine(TempDir(), "table.csv");
            // The header repeats "Name". The index lookup returns the first match (0), is
            // case-sensitive ("score" gives -1), and gives -1 when nothing matches.
            var csv = new CSV_File("Name", "Score", "Name") { PreHeaderData = "# scores" };
            csv.AddLine("Ann", "3", "x");
            csv.AddLine("Bob", "5", "y");
            Assert.Equal((2, 1, 0, -1), (csv.GetLineCount(), csv.GetIndexOfColumnByName("Score"), csv.GetIndexOfColumnByName("Name"), csv.GetIndexOfColumnByName("score")));

            // PreHeaderData is written as a line before the header, and the separator string joins
            // the cells.
            csv.WriteToFile(path, ";", true);
            Assert.Equal(new[] { "# scores", "Name;Score;Name", "Ann;3;x", "Bob;5;y" }, File.ReadAllLines(path));

            // A null PreHeaderData with the header turned off leaves only the data lines.
            csv.PreHeaderData = null;
            csv.WriteToFile(path, ",", false);
            Assert.Equal(new[] { "Ann,3,x", "Bob,5,y" }, File.ReadAllLines(path));
            // Loading without a header gives both lines as data and no column names.
            CSV_File noHeader = CSV_File.LoadFromFile(path, ',', false);
            Assert.Equal((2, -1), (noHeader.GetLineCount(), noHeader.GetIndexOfColumnByName("Ann")));
            // Loading with a header treats "Ann,3,x" as the header, so "3" is column 1 and only
            // Bob's line remains. A missing file yields null.
            CSV_File withHeader = CSV_File.LoadFromFile(path, ',', true);
            Assert.Equal((1, 1), (withHeader.GetLineCount(), withHeader.GetIndexOfColumnByName("3")));
            Assert.Equal(new[] { "Bob", "5", "y" }, withHeader.GetLineAt(0));
            Assert.Null(CSV_File.LoadFromFile(path + ".missing", ',', true));
        }

        [Fact]
        public void ClassLoaders_SaveLoadAndDelete()
        {
            // Both loaders must meet the same contract. TempDir creates only the root, so SaveFile
            // must create the nested saves/slot directories itself.
            foreach (AClassLoader loader in new AClassLoader[] { new BinaryClassLoader(), new JsonClassLoader() })
            {
                string dir = Path.Combine(TempDir(), "saves", "slot");
                Assert.True(loader.SaveFile(new SaveData { Score = 42 }, dir, "save.dat"));

                SaveData loaded = null;
                Assert.True(loader.LoadFile(ref loaded, dir, "save.dat"));
                Assert.Equal((42, "save.dat"), (loaded.Score, loaded.SavedAs));
                Assert.Equal(AClassLoader.GetFullFilePath(dir, "save.dat"), loaded.LoadedFrom);

                // Deleting succeeds once; a second delete and a later load both report false.
                Assert.True(loader.TryDeleteFile(dir, "save.dat"));
                Assert.False(loader.TryDeleteFile(dir, "save.dat"));
                Assert.False(loader.LoadFile(ref loaded, dir, "save.dat"));
            }
        }

        [Fact]
        public void BinaryClassLoader_LogsAndDeletesABrokenFile()
        {
            TestHost.NewScene();
            string dir = TempDir();
            string path = AClassLoader.GetFullFilePath(dir, "broken.dat");
            File.WriteAllText(path, "not a binary save");

            SaveData data = null;
            // An unreadable file must return false, leave the ref null, log an error and delete
            // the file.
            Assert.False(new BinaryClassLoader().LoadFile(ref data, dir, "broken.dat"));
            Assert.Null(data);
            Assert.False(File.Exists(path));
            Assert.Contains(TestHost.Logs, l => l.Type == LogType.Error);

            new BinaryClassLoader().SaveFile(new OtherData(), dir, "other.dat");
            Assert.False(new BinaryClassLoader().LoadFile(ref data, dir, "other.dat"));
            Assert.Equal(0, OtherData.Created);
        }

        [Fact]
        public void SerializedFieldReflections_ListsBaseFieldsFirstInDeclarationOrder()
        {
            // A null attribute filter lists every serialized field; RangeAttribute narrows the
            // list to _c.
            Assert.Equal(new[] { "A", "_b", "_c", "D" }, SerializedFieldReflections.GetSerializedFields(typeof(FieldsDerived), null).Select(f => f.Name));
            Assert.Equal(new[] { "_c" }, SerializedFieldReflections.GetSerializedFields(typeof(FieldsDerived), typeof(RangeAttribute)).Select(f => f.Name));
        }

        [Fact]
        public void GenericSerializedField_ConvertsTheStoredStringAndLogsFailures()
        {
            TestHost.NewScene();
            // _type selects the conversion of the stored string _value.
            var intField = JsonUtility.FromJson<GenericSerializedField>("{\"_type\":\"int\",\"_value\":\"42\"}");
            Assert.Equal(42, intField.GetValue());
            Assert.Equal(42, intField.TryGetValue<int>());
            // Asking an int field for a float returns 0 and logs an error.
            Assert.Equal(0f, intField.TryGetValue<float>());
            Assert.True(TestHost.Logged(LogType.Error, "Conversion in GenericSerializedField failed"));

            TestHost.Logs.Clear();
            // An unparsable value returns 0 and is logged at Log level, not as an error.
            var floatField = JsonUtility.FromJson<GenericSerializedField>("{\"_type\":\"float\",\"_value\":\"fast\"}");
            Assert.Equal(0f, floatField.GetValue());
            Assert.Equal(0f, floatField.TryGetValue<float>());
            Assert.True(TestHost.Logged(LogType.Log, "Conversion of fast into float failed"));
            Assert.False(TestHost.Logged(LogType.Error, "Conversion in GenericSerializedField failed"));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE uses a decimal comma, yet "1.5" must still parse as 1.5. The finally block
            // restores the thread's culture even if the assertion fails.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5f, JsonUtility.FromJson<GenericSerializedField>("{\"_type\":\"float\",\"_value\":\"1.5\"}").GetValue());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal("yes", JsonUtility.FromJson<GenericSerializedField>("{\"_type\":\"string\",\"_value\":\"yes\"}").TryGetValue<string>());
            // A field built without a type yields null.
            Assert.Null(new GenericSerializedField().GetValue());

            var exposed = new ExposedGenericField(true, false, true, false);
            Assert.Equal(new[] { "Bool", "Int" }, exposed.Types.Select(t => t.Text));
            Assert.Equal(new[] { "bool", "int" }, exposed.Types.Select(t => t.Value));
            // With no stored value, the exposed field still yields int 0 rather than null.
            Assert.Equal(0, exposed.GetValue());
        }

        [Fact]
        public void ResourcePathReference_StoresThePathBelowResources()
        {
            var asset = ScriptableObject.CreateInstance<ColorReference>();
            // The asset sits under Assets/Resources/Sprites. The stored path is relative to
            // Resources with the extension removed, which gives "Sprites/Hero".
            AssetDatabase.CreateAsset(asset, "Assets/Resources/Sprites/Hero.asset");
            var reference = new ResourcePathReference();
            reference.CheckResourcePath(asset);
            Assert.Equal("Sprites/Hero", reference.GetResourcePath());
        }
    }
}
