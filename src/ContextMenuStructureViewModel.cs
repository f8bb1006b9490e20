/*
 * Wraps a CustomMenuStructure tree in view-model objects that WPF bindings can edit and observe,
 * and reads and writes the tree as a binary file. Each property setter writes straight through to
 * the embedded structure and then raises PropertyChanged. Adding or removing a child raises it for
 * ChildItems, so bound lists re-read them. Child wrappers are made fresh on each read of
 * ChildItems and each points back to its parent, so removal goes through the parent and matches by
 * the embedded structure. Load limits the types the formatter may create through a nested binder,
 * while Save writes the embedded root directly.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Tools;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


namespace TestContextMenuEditor
{
    public class ContextMenuStructureViewModel : INotifyPropertyChanged
    {
        #region Implementing notify support pattern
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Method to raise <see cref="PropertyChanged"/> event.
        /// </summary>
        protected void notify(string propertyName)
        {

            // Does nothing when no handler is attached, so setters can run before any binding
            // exists.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        /// <summary>
        /// Stored context menu structure
        /// </summary>
        public CustomMenuStructure EmbeddedStructure {get;private set;}
        /// <summary>
        /// Parent stored context menu structure
        /// </summary>
        public ContextMenuStructureViewModel Parent { get; private set; }
        /// <summary>
        /// Each setter changes the embedded structure first, so a handler that reads the property
        /// gets the new value.
        /// </summary>
        public string Text      {get{ return EmbeddedStructure.Text;}set{EmbeddedStructure.Text=value;notify("Text");}}
        public string Command   { get { return EmbeddedStructure.Command; } set { EmbeddedStructure.Command = value; notify("Command"); } }
        public uint ID         {get{ return EmbeddedStructure.ID ;}set{ EmbeddedStructure.ID =value;notify("ID");}}
        /// <summary>
        /// Recomputed on every read: a binding that re-reads after a ChildItems notification gets
        /// new wrapper objects for the current items.
        /// </summary>
        public IEnumerable<ContextMenuStructureViewModel> ChildItems { get { return getChildItems(); } }
        public ContextMenuStructureViewModel(CustomMenuStructure cmstruct)
        {
            this.EmbeddedStructure = cmstruct;
            this.Parent = null;
        }
        public ContextMenuStructureViewModel(ContextMenuStructureViewModel parent, CustomMenuStructure cmstruct)
        {
            this.EmbeddedStructure = cmstruct;
            this.Parent = parent;
        }
        /// <summary>
        /// A root has no parent, so calling this on it leaves the tree unchanged; the window
        /// enables Delete only for items that have a parent.
        /// </summary>
        public void Remove()
        {
            //if has a parent, request the parent to remove us
            if (Parent != null) Parent.RemoveChild(this);
        }
        public void RemoveChild(CustomMenuStructure childItem)
        {
            // An item not in the list is skipped, but the notification is still raised.
            if (this.EmbeddedStructure.Items.Contains(childItem))
                this.EmbeddedStructure.Items.Remove(childItem);
            notify("ChildItems");
        }
        public void RemoveChild(ContextMenuStructureViewModel childItem)
        {
            RemoveChild(childItem.EmbeddedStructure);
        }
        public void AddChild(CustomMenuStructure childItem)
        {
            this.EmbeddedStructure.Items.Add(childItem);
            notify("ChildItems");
        }
        /// <summary>
        /// Get child items, using iterator pattern.
        /// </summary>
        private IEnumerable<ContextMenuStructureViewModel> getChildItems()
        {
            // Each wrapper gets this one as its parent, which is what lets Remove reach back here.
            foreach (CustomMenuStructure cmstruct in EmbeddedStructure.Items)
                yield return new ContextMenuStructureViewModel(this, cmstruct);
        }
        public static ContextMenuStructureViewModel Load(string fileName)
        {
            // A missing file, including an empty name, gives a new tree holding a single root
            // named Root with ID 1 instead of an error.
            if (File.Exists(fileName))
            {

                try
                {
                    using (FileStream fs = File.OpenRead(fileName))
                    {
                        BinaryFormatter formatter = new BinaryFormatter { Binder = new MenuStructureBinder() };

                        CustomMenuStructure result = (CustomMenuStructure)formatter.Deserialize(fs);
                        return new ContextMenuStructureViewModel(result);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.Message);
                    // The exception is rethrown after logging so the caller can report it, and the
                    // using block still closes the stream.
                    throw;
                }
            }
            return new ContextMenuStructureViewModel(new CustomMenuStructure("Root", 1));
        }
        public static void Save(string fileName, ContextMenuStructureViewModel menuStructure)
        {
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (FileStream fs = File.Create(fileName))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fs, menuStructure.EmbeddedStructure);
                fs.Flush();
            }
        }
        /// <summary>
        /// Lets a file name only the types of a menu structure, so no other object is made while reading it.
        /// </summary>
        private sealed class MenuStructureBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in new[] { typeof(CustomMenuStructure), typeof(List<CustomMenuStructure>), typeof(CustomMenuStructure[]) })
                    if (type.FullName == typeName)
                        return type;
                // Any type outside the three listed stops deserialization with this exception,
                // which Load passes on to its caller.
                throw new SerializationException("Not a menu structure type: " + typeName);
            }
        }
    }
}
