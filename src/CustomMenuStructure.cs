using System;
using System.Collections.Generic;

namespace System.IO.Tools
{
    /// <summary>
    /// One context menu entry with its sub entries; the tree is what a .dat file holds.
    /// </summary>
    [Serializable]
    public class CustomMenuStructure
    {
        public string Text { get; set; }
        public string Command { get; set; }
        public uint ID { get; set; }
        public List<CustomMenuStructure> Items { get; private set; }
        public CustomMenuStructure(string text, uint id)
        {
            this.Text = text;
            this.ID = id;
            this.Items = new List<CustomMenuStructure>();
        }
    }
}
