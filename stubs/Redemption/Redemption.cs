// Stand-in for Redemption, the COM library over Outlook's MAPI (Windows only, served by no registry).
// Only the members that the program calls, on plain objects. A store is one XML file:
//   <store name="Source" format="2">            (format: 2 Unicode, 3 ANSI)
//     <item subject="Hello">body</item>          (items of the IPM root)
//     <folder name="Inbox" type="0"> ... </folder>
//   </store>
// Each change is written to the file at once, under a lock of that store's own.
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    public class RDOSession
    {
        private readonly List<RDOPstStore> stores = new List<RDOPstStore>();

        /// <summary>Opens the store file at path, or creates it with that display name and format.</summary>
        public RDOPstStore LogonPstStore(string path, object format = null, object displayName = null, object password = null, object encryption = null)
        {
            RDOPstStore store = new RDOPstStore(path, format == null ? 2 : (int)format, (string)displayName);
            lock (this.stores)
            {
                this.stores.Add(store);
            }
            return store;
        }

        /// <summary>Returns the folder at @"\\Store\A\B\" in a store of this session; throws where there is none.</summary>
        public RDOFolder GetFolderFromPath(string path)
        {
            string[] names = path.Trim('\\').Split('\\');
            RDOPstStore store;
            lock (this.stores)
            {
                store = this.stores.LastOrDefault(s => s.Name == names[0]);
            }
            if (store == null)
            {
                throw new ArgumentException("No store of this session at " + path);
            }
            RDOFolder folder = store.IPMRootFolder;
            foreach (string name in names.Skip(1))
            {
                folder = folder.Folders.Cast<RDOFolder>().FirstOrDefault(f => f.Name == name);
                if (folder == null)
                {
                    throw new ArgumentException("No folder at " + path);
                }
            }
            return folder;
        }
    }

    public class RDOSessionClass : RDOSession
    {
    }

    public class RDOPstStore
    {
        private readonly string path;
        private readonly int format;

        internal RDOPstStore(string path, int format, string displayName)
        {
            this.path = path;
            RDOFolder root = new RDOFolder2(this, "", 0, null);
            if (File.Exists(path))
            {
                XElement xml = XElement.Load(path);
                this.Name = (string)xml.Attribute("name");
                this.format = (int)xml.Attribute("format");
                this.IPMRootFolder = new RDOFolder2(this, this.Name, 0, root);
                this.Read(xml, this.IPMRootFolder);
            }
            else
            {
                this.Name = displayName ?? Path.GetFileNameWithoutExtension(path);
                this.format = format;
                this.IPMRootFolder = new RDOFolder2(this, this.Name, 0, root);
                this.IPMRootFolder.Folders.Add("Deleted Items", null);
            }
        }

        public string Name { get; private set; }

        public RDOFolder IPMRootFolder { get; private set; }

        /// <summary>Makes a change to this store and writes the store to its file.</summary>
        internal void Change(Action change)
        {
            lock (this)
            {
                change();
                new XElement("store", new XAttribute("name", this.Name), new XAttribute("format", this.format), Write(this.IPMRootFolder)).Save(this.path);
            }
        }

        private static IEnumerable<XElement> Write(RDOFolder folder)
        {
            return folder.Items.List.Select(i => i.Xml())
                .Concat(folder.Folders.List.Select(f => new XElement("folder", new XAttribute("name", f.Name), new XAttribute("type", f.DefaultItemType), Write(f))));
        }

        private void Read(XElement xml, RDOFolder folder)
        {
            foreach (XElement item in xml.Elements("item"))
            {
                folder.Items.List.Add(new RDOMail(folder, (string)item.Attribute("subject"), item.Value));
            }
            foreach (XElement sub in xml.Elements("folder"))
            {
                RDOFolder subFolder = new RDOFolder2(this, (string)sub.Attribute("name"), (int)sub.Attribute("type"), folder);
                folder.Folders.List.Add(subFolder);
                this.Read(sub, subFolder);
            }
        }
    }

    public class RDOFolder
    {
        internal readonly RDOPstStore Store;

        internal RDOFolder(RDOPstStore store, string name, int defaultItemType, RDOFolder parent)
        {
            this.Store = store;
            this.Name = name;
            this.DefaultItemType = defaultItemType;
            this.Parent = parent;
            this.Folders = new Folders(this);
            this.Items = new Items(this);
        }

        public string Name { get; private set; }

        /// <summary>0 mail, 1 appointment, 2 contact, 3 task, 4 journal, 5 note.</summary>
        public int DefaultItemType { get; private set; }

        public RDOFolder Parent { get; private set; }

        public Folders Folders { get; private set; }

        public Items Items { get; private set; }

        /// <summary>"\\Store" for the IPM root, "\\Store\Inbox\Sub" below it.</summary>
        public string FolderPath
        {
            get { return this == this.Store.IPMRootFolder ? @"\\" + this.Name : this.Parent.FolderPath + @"\" + this.Name; }
        }

        /// <summary>Copies this folder with its items and subfolders under folder.</summary>
        public void CopyTo(RDOFolder folder)
        {
            RDOFolder copy = folder.Folders.Create(this.Name, this.DefaultItemType);
            foreach (RDOMail item in this.Items.List.ToList())
            {
                item.CopyTo(copy);
            }
            foreach (RDOFolder sub in this.Folders)
            {
                sub.CopyTo(copy);
            }
        }

        public void Delete()
        {
            this.Store.Change(() => this.Parent.Folders.List.Remove(this));
        }
    }

    public class RDOFolder2 : RDOFolder
    {
        internal RDOFolder2(RDOPstStore store, string name, int defaultItemType, RDOFolder parent)
            : base(store, name, defaultItemType, parent)
        {
        }
    }

    /// <summary>What Folders and Items share: a count and an indexer from 1.</summary>
    public class RDOCollection<T>
    {
        internal readonly List<T> List = new List<T>();

        public int Count
        {
            get { return this.List.Count; }
        }

        /// <summary>From 1 to Count.</summary>
        public T this[long index]
        {
            get { return this.List[(int)index - 1]; }
        }
    }

    public class Folders : RDOCollection<RDOFolder>, IEnumerable
    {
        private readonly RDOFolder parent;

        internal Folders(RDOFolder parent)
        {
            this.parent = parent;
        }

        /// <summary>Adds a folder; type is an Outlook folder number (6 mail, 9 calendar, 10 contacts, 11 journal, 12 notes, 13 tasks) or null for mail.</summary>
        public RDOFolder Add(string name, object type)
        {
            return this.Create(name, ItemType(type));
        }

        /// <summary>Runs over a snapshot, so folders can be deleted inside a foreach.</summary>
        public IEnumerator GetEnumerator()
        {
            lock (this.parent.Store)
            {
                return this.List.ToList().GetEnumerator();
            }
        }

        internal RDOFolder Create(string name, int defaultItemType)
        {
            RDOFolder folder = new RDOFolder2(this.parent.Store, name, defaultItemType, this.parent);
            this.parent.Store.Change(() => this.List.Add(folder));
            return folder;
        }

        private static int ItemType(object type)
        {
            switch (type == null ? 6 : (int)type)
            {
                case 9: return 1;
                case 10: return 2;
                case 13: return 3;
                case 11: return 4;
                case 12: return 5;
                default: return 0;
            }
        }
    }

    public class Items : RDOCollection<RDOMail>
    {
        private readonly RDOFolder folder;

        internal Items(RDOFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>A new item in this folder, stored by its Save().</summary>
        public RDOMail Add(object type)
        {
            return new RDOMail(this.folder, "", "");
        }
    }

    public class RDOMail
    {
        internal string Subject;
        internal string Body;
        private readonly RDOFolder folder;

        internal RDOMail(RDOFolder folder, string subject, string body)
        {
            this.folder = folder;
            this.Subject = subject;
            this.Body = body;
        }

        /// <summary>The bytes of the item's content.</summary>
        public int Size
        {
            get { return Encoding.UTF8.GetByteCount(this.Subject + this.Body); }
        }

        public void CopyTo(RDOFolder folder)
        {
            new RDOMail(folder, this.Subject, this.Body).Save();
        }

        /// <summary>Writes this item alone to a file.</summary>
        public void SaveAs(string path, int type)
        {
            this.Xml().Save(path);
        }

        /// <summary>Reads the content of an item file written by SaveAs.</summary>
        public void Import(string path, int type)
        {
            XElement item = XElement.Load(path);
            this.Subject = (string)item.Attribute("subject");
            this.Body = item.Value;
        }

        /// <summary>The item as it stands in a store file and in a file of its own.</summary>
        internal XElement Xml()
        {
            return new XElement("item", new XAttribute("subject", this.Subject), this.Body);
        }

        public void Save()
        {
            this.folder.Store.Change(() =>
            {
                if (!this.folder.Items.List.Contains(this))
                {
                    this.folder.Items.List.Add(this);
                }
            });
        }
    }
}
