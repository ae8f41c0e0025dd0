/*
 * Indexes script files under a root folder once, during construction, and maps file names to full
 * paths. Each top-level subfolder becomes a DirectoryRoot keyed by its lower-cased name, and the
 * files in it and in its nested folders are indexed by lower-cased file name. The first file with
 * a given name goes into the global lookup and the ordered list. A later file with the same name
 * is filed under the name of its own folder, which GetFilePath later matches as the context.
 * Lookups prefer the context entry and fall back to the global one. Files added after construction
 * are not seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.Common;

namespace WE.Deploy.DAL
{
	public class ScriptFileRepository : IScriptFileRepository
	{
		public string RootPath
		{
			get;
		}

		public IEnumerable<string> Directories => this._directoryRoots.Keys;

		private readonly Dictionary<string, DirectoryRoot> _directoryRoots;

		public string GetFilePath(string context, string directory, string fileName)
		{
			string filePath;
			// A name with exactly one backslash, such as 'upgrade\001.sql', overrides the
			// directory argument; a name with more parts is passed on unchanged.
			string[] directoryAndFileNames = fileName.Split('\\');
			if ( directoryAndFileNames.Length == 2 )
			{
				directory = directoryAndFileNames[0];
				fileName  = directoryAndFileNames[1];
			}

			if ( !this.GetFilePath(context, directory, fileName, out filePath) )
			{
				throw new ArgumentException("Unkown script file: " + fileName);
			}

			return filePath;
		}

		public IEnumerable<string> GetAllFiles(string country, string directory)
		{
			// Directory keys are stored in lower case, so lowering the argument makes the lookup
			// case-insensitive.
			directory = directory.ToLower();

			if ( !this._directoryRoots.TryGetValue(directory, out DirectoryRoot directoryRoot) )
			{
				throw new ArgumentException("Unkown directory: " + directory);
			}

			// Returns the stored list itself, sorted by PrmFileNameComparer; it holds first-seen
			// names only, not context duplicates.
			return directoryRoot.OrderedFiles;
		}

		/// <summary>
		/// A miss does not return false: an unknown directory or a name found in neither lookup
		/// throws ArgumentException.
		/// </summary>
		private bool GetFilePath(string context, string directory, string fileName, out string filePath)
		{
			fileName = fileName.ToLower();
			directory = directory.ToLower();

			if ( !this._directoryRoots.TryGetValue(directory, out DirectoryRoot directoryRoot) )
			{
				throw new ArgumentException("Unkown directory: " + directory);
			}

			// The context is matched as given and not lower-cased, while the keys are lower-case
			// folder names, so a context in other case falls through to the global file.
			if ( directoryRoot.ContextFileLookup.TryGetValue(context, out Dictionary<string, string> directoryFileLookup) && directoryFileLookup.TryGetValue(fileName, out filePath) )
			{
				return true;
			}

			if ( directoryRoot.GlobalFileLookup.TryGetValue(fileName, out filePath) )
			{
				return true;
			}

			throw new ArgumentException("Cannot find file '" + fileName + "' in directory '" + directory + "'");
		}

		public ScriptFileRepository(string rootPath)
		{
			this.RootPath = rootPath;
			this._directoryRoots = new Dictionary<string, DirectoryRoot>();

			this.LoadFiles();
		}

		private void LoadFiles()
		{
			foreach ( string directoryPath in Directory.GetDirectories(this.RootPath) )
			{
				string directory = directoryPath.SubstringAfterLast('\\').ToLower();

				if ( !this._directoryRoots.TryGetValue(directory, out DirectoryRoot root) )
				{
					root = new DirectoryRoot(directory);
					this._directoryRoots.Add(directory, root);
				}

				LoadDirectory(root, this.RootPath, directory);

				// The comparer compares names from their first digit, so 'a_002.sql' sorts after
				// 'b_001.sql'.
				root.OrderedFiles.Sort(new PrmFileNameComparer());
			}
		}

		private static void LoadDirectory(DirectoryRoot root, string parentPath, string directory)
		{
			var path = Path.Combine(parentPath, directory);
			foreach ( string file in Directory.GetFiles(path) )
			{
				var fileName = file.SubstringAfterLast('\\').ToLower();

				// A name already seen anywhere in this root is stored under the current folder's
				// name; a second duplicate in folders with the same name, even in different
				// branches, throws.
				if ( root.GlobalFileLookup.ContainsKey(fileName) )
				{
					if ( !root.ContextFileLookup.TryGetValue(directory, out Dictionary<string, string> fileLookup) )
					{
						fileLookup = new Dictionary<string, string>();
						root.ContextFileLookup.Add(directory, fileLookup);
					}

					try
					{
						fileLookup.Add(fileName, file);
					}
					catch ( ArgumentException ae )
					{
						throw new ArgumentException("File '" + fileName + "' already exists in context '" + directory + "'", ae);
					}
				}
				else
				{
					root.GlobalFileLookup.Add(fileName, file);
					root.OrderedFiles.Add(fileName);
				}
			}

			foreach ( string directoryPath in Directory.GetDirectories(path) )
			{
				// The current path is passed down as the parent, so nested files join the same
				// root; a folder's files are indexed before its subfolders.
				LoadDirectory(root, path, directoryPath.SubstringAfterLast('\\').ToLower());
			}
		}

		public class DirectoryRoot
		{
			public string RootName
			{
				get;
			}

			public Dictionary<string, string> GlobalFileLookup
			{
				get;
			}

			public Dictionary<string, Dictionary<string, string>> ContextFileLookup
			{
				get;
			}

			public List<string> OrderedFiles
			{
				get;
			}

			public DirectoryRoot(string name)
			{
				this.RootName          = name;
				this.GlobalFileLookup  = new Dictionary<string, string>();
				this.ContextFileLookup = new Dictionary<string, Dictionary<string, string>>();
				this.OrderedFiles      = new List<string>();
			}
		}
	}
}
