/*
 * Tests for the view model that wraps CustomMenuStructure: saving a tree to a .dat file and
 * loading it back, loading a missing file or a file of the wrong type, and adding, removing and
 * editing items along with the PropertyChanged names each change raises. xUnit creates a new
 * instance for each test and disposes it afterwards, so every test gets its own GUID-named temp
 * folder. Most tests start from Load(""), which they expect to give a fresh root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Tools;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TestContextMenuEditor;
using Xunit;

namespace TestContextMenuEditor.Tests
{
    public class ContextMenuStructureViewModelTests : IDisposable
    {
        /// <summary>
        /// The folder is not created here, so tests that never write to disk leave nothing behind.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check is needed because Directory.Delete throws when the path is missing, which
            // happens when a test never wrote a file.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Subscribe before acting, so the list holds only the names raised afterwards, in the
        /// order they were raised.
        /// </summary>
        private static List<string> Changes(ContextMenuStructureViewModel item)
        {
            var names = new List<string>();
            item.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            return names;
        }

        [Fact]
        public void SaveThenOpenGivesTheWholeTreeBack()
        {
            var root = ContextMenuStructureViewModel.Load("");
            root.AddChild(new CustomMenuStructure("NewItem", 0));
            var child = root.ChildItems.Single();
            child.Text = "Open with";
            child.Command = "notepad.exe %1";
            child.ID = 7;
            child.AddChild(new CustomMenuStructure("NewItem", 0));
            child.ChildItems.Single().Command = "cmd.exe";
            // The "sub" folder does not exist yet, so this test only passes if Save creates the
            // missing directories.
            var fileName = Path.Combine(folder, "sub", "menu.dat");

            ContextMenuStructureViewModel.Save(fileName, root);
            var loaded = ContextMenuStructureViewModel.Load(fileName);

            // The root never had a Command set and may come back null; ?? "" lets one array
            // comparison cover all three values.
            Assert.Equal(new[] { "Root", "1", "" }, new[] { loaded.Text, loaded.ID.ToString(), loaded.Command ?? "" });
            var loadedChild = loaded.ChildItems.Single();
            Assert.Equal(new[] { "Open with", "7", "notepad.exe %1" }, new[] { loadedChild.Text, loadedChild.ID.ToString(), loadedChild.Command });
            var grandChild = loadedChild.ChildItems.Single();
            // The grandchild keeps the text and ID 0 of the structure passed to AddChild, along
            // with the Command set afterwards.
            Assert.Equal(new[] { "NewItem", "0", "cmd.exe" }, new[] { grandChild.Text, grandChild.ID.ToString(), grandChild.Command });
        }

        [Fact]
        public void OpenOfAMissingFileGivesAFreshRootAndOfAForeignFileFails()
        {
            var menu = ContextMenuStructureViewModel.Load(Path.Combine(folder, "missing.dat"));
            Assert.Equal("Root", menu.Text);
            Assert.Equal(1u, menu.ID);
            Assert.Empty(menu.ChildItems);

            var foreign = Path.Combine(folder, "notes.dat");
            Directory.CreateDirectory(folder);
            // A List<string> deserializes without error but is not a menu tree, so Load is
            // expected to throw SerializationException rather than return something.
            using (var fs = File.Create(foreign))
                new BinaryFormatter().Serialize(fs, new List<string> { "not a menu" });
            Assert.Throws<SerializationException>(() => ContextMenuStructureViewModel.Load(foreign));
        }

        [Fact]
        public void AddShowsTheNewChild()
        {
            var root = ContextMenuStructureViewModel.Load("");
            var changes = Changes(root);

            root.AddChild(new CustomMenuStructure("NewItem", 0));

            Assert.Equal("NewItem", root.ChildItems.Single().Text);
            Assert.Same(root, root.ChildItems.Single().Parent);
            // Adding a child raises exactly one notification, ChildItems, on the parent.
            Assert.Equal(new[] { "ChildItems" }, changes);
        }

        [Fact]
        public void DeleteTakesOutTheChildButNeverTheRoot()
        {
            var root = ContextMenuStructureViewModel.Load("");
            root.AddChild(new CustomMenuStructure("First", 0));
            root.AddChild(new CustomMenuStructure("Second", 0));

            root.ChildItems.First().Remove();
            Assert.Equal(new[] { "Second" }, root.ChildItems.Select(c => c.Text));

            // Remove on the root is expected to do nothing: its text and its remaining child stay.
            root.Remove();
            Assert.Equal("Root", root.Text);
            Assert.Single(root.ChildItems);
        }

        [Fact]
        public void EditWritesThroughAndNotifies()
        {
            var root = ContextMenuStructureViewModel.Load("");
            var changes = Changes(root);

            root.Text = "Menu";
            root.Command = "explorer.exe";
            root.ID = 42;

            Assert.Equal("Menu", root.EmbeddedStructure.Text);
            Assert.Equal("explorer.exe", root.EmbeddedStructure.Command);
            Assert.Equal(42u, root.EmbeddedStructure.ID);
            // Each setter raises one notification carrying its own property name, in the order the
            // values were assigned.
            Assert.Equal(new[] { "Text", "Command", "ID" }, changes);
        }
    }
}
