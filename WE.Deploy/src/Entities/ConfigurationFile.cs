/*
 * Keeps an INI-style configuration in memory as an ordered list of named sections, each holding
 * key/value items or raw lines. Write creates sections and items on demand and places new ones by
 * a preferred order through GetPreferedCollectionIndex. Read, GetSectionLines and GetSectionItems
 * look sections and keys up without regard to case. Lines renders everything back to text: a
 * "[Name]" header, the section's lines, and a blank line between sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WE.Deploy.Interfaces;

namespace WE.Deploy.Entities
{
	public class ConfigurationFile : IConfigurationFile
	{
		readonly List<Section> _sections;
		readonly List<String> _preferedSectionOrder;
		readonly List<string> _preferedKeyOrder;

		public ConfigurationFile(IEnumerable<KeyValuePair<string, string>> values = null)
			: this(null, null, values)
		{
		}

		public ConfigurationFile(List<String> preferedSectionOrder, List<string> preferedKeyOrder, IEnumerable<KeyValuePair<string, string>> values = null)
		{
			_sections = new List<Section>();
			_preferedSectionOrder = preferedSectionOrder ?? new List<string>();
			_preferedKeyOrder = preferedKeyOrder ?? new List<string>();

			if (values == null)
			{
				return;
			}

			foreach (KeyValuePair<string, string> pair in values)
			{
				// The split stops at the first hyphen, so "Db-Conn-String" gives section "Db" and
				// key "Conn-String". Each key must contain a hyphen for parts[1] to exist.
				var parts = pair.Key.Split(new[] { '-' }, 2);
				Write(parts[0], parts[1], pair.Value);
			}
		}

		[JsonIgnore]
		public string Name
		{
			get
			{
				// With no Path the name is empty; otherwise it is the file-name part of Path.
				if (String.IsNullOrEmpty(Path))
				{
					return String.Empty;
				}
				var fileInfo = new FileInfo(Path);
				return fileInfo.Name;

			}
		}

		[JsonIgnore]
		public string Path { get; set; }

		public void Clear()
		{
			_sections.Clear();
		}

		public string Read(string sectionName, string key, string defaultValue = "")
		{
			Section section = GetSection(sectionName);

			if (section == null)
			{
				return defaultValue;
			}

			Item item = section.GetItem(key);
			if (item != null)
			{
				return item.Value;
			}
			return defaultValue;
		}

		public void Write(string sectionName, string key, string value)
		{
			Section section = GetSection(sectionName);
			if (section == null)
			{
				section = new Section { Name = sectionName };
				_sections.Insert(GetPreferedCollectionIndex(section.Name, _preferedSectionOrder, _sections.Cast<IPreferableItem>().ToList()), section);
			}

			// A null key stores the value as a raw line. A new item is added on every call,
			// because keyless items are never looked up.
			if (key == null)
			{
				var item = new Item(null, value);
				section.Items.Insert(GetPreferedCollectionIndex(item.Key, _preferedKeyOrder, section.Items.Cast<IPreferableItem>().ToList()), item);
			}
			else
			{
				Item item = section.GetItem(key);

				if (item == null)
				{
					// The item starts with a null line; setting Value below clears the line, so it
					// renders as "key=value".
					item = new Item(key, null);
					section.Items.Insert(GetPreferedCollectionIndex(item.Key, _preferedKeyOrder, section.Items.Cast<IPreferableItem>().ToList()), item);
				}

				item.Value = value;
			}
		}

		public bool HasSection(string sectionName)
		{
			return GetSection(sectionName) != null;
		}

		/// <summary>
		/// The section has no name, so GetSection never finds it, and Lines prints its line with no
		/// header and no blank line after it.
		/// </summary>
		public void WriteLine(string line)
		{
			_sections.Add(new Section
			{
				Items = new List<Item>
				{
					new Item(null, line)
				}
			});
		}

		public IEnumerable<string> Lines
		{
			get
			{
				var lines = new List<string>();

				//Add empty line after each section except the last one
				for (int i = 0; i < _sections.Count; i++)
				{
					Section sec = _sections[i];

					if (String.IsNullOrWhiteSpace(sec.Name))
					{
						// Unnamed sections keep blank lines, while named sections drop them at the
						// check below.
						lines.AddRange(sec.Items.Select(item => item.Line));
						continue;
					}

					lines.Add("[" + sec.Name + "]");
					foreach (Item item in sec.Items)
					{
						if (!String.IsNullOrWhiteSpace(item.Line)) { lines.Add(item.Line); }
					}
					if (i < _sections.Count - 1) { lines.Add(String.Empty); }
				}

				return lines;
			}
		}

		public IEnumerable<string> Sections
		{
			// Sections added by WriteLine show up here as null names.
			get { return _sections.Select(s => s.Name); }
		}

		public IEnumerable<string> GetSectionLines(string sectionName)
		{
			Section section = GetSection(sectionName);

			if (section == null)
			{
				return Enumerable.Empty<string>();
			}

			return section.Items.Select(item => item.Line);
		}

		public IEnumerable<KeyValuePair<string, string>> GetSectionItems(string sectionName)
		{
			Section section = GetSection(sectionName);

			if (section == null)
			{
				return Enumerable.Empty<KeyValuePair<string, string>>();
			}

			// A keyless item returns its raw line as the value, paired with its null key.
			return section.Items.Select(item => new KeyValuePair<string, string>(item.Key, String.IsNullOrEmpty(item.Key) ? item.Line : item.Value));
		}

		private Section GetSection(string sectionName)
		{
			return _sections.FirstOrDefault(s => s.Name != null && s.Name.Equals(sectionName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Returns the insert position that keeps items in preferred order. With preferred
		/// ["A","B","C"] and existing [A, C], inserting B gives index 1, because C is the first
		/// item ranked after B. An unlisted existing item (index -1) also stops the scan, so
		/// preferred items land before unlisted ones. A name that is not in the list, null
		/// included, goes to the end.
		/// </summary>
		private static int GetPreferedCollectionIndex(string name, List<string> preferedOrder, ICollection<IPreferableItem> collentionToOrder)
		{
			int itemIndex = preferedOrder.FindIndex(s => s.Equals(name, StringComparison.InvariantCultureIgnoreCase));

			if (-1 == itemIndex)
			{
				// Not in prefered list. Insert at the end.
				return collentionToOrder.Count;
			}

			int i = 0;
			foreach (IPreferableItem item in collentionToOrder)
			{
				int newItemIndex = preferedOrder.FindIndex(s => s.Equals(item.PreferableKey, StringComparison.InvariantCultureIgnoreCase));

				if (newItemIndex > itemIndex || newItemIndex == -1)
				{
					return i;
				}
				i++;
			}
			return collentionToOrder.Count;
		}

		interface IPreferableItem
		{
			String PreferableKey { get; }
		}

		class Item : IPreferableItem
		{
			String _line;
			String _value;

			public Item(string key, string line)
			{
				Key = key;
				_line = line;
			}

			public string Key { get; }

			public string Value
			{
				get => _value;
				set
				{
					_line = null;
					_value = value;
				}
			}

			public string Line
			{
				// A stored raw line wins; otherwise the line is built from Key and Value.
				get => _line ?? Key + "=" + Value;
			}

			public string PreferableKey { get => Key; }
		}

		class Section : IPreferableItem
		{
			public string Name { get; set; }
			public List<Item> Items { get; set; }

			public Section()
			{
				Items = new List<Item>();
			}

			public Item GetItem(string key)
			{
				return Items.FirstOrDefault(v => v.Key != null && v.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
			}

			public string PreferableKey { get => Name; }
		}
	}

}
