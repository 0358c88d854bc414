/*
 * Provides folder and file items for two storage back ends behind the AbstractFolder and
 * AbstractFile model. IsolatedFolder maps normalized paths onto one shared isolated storage store.
 * MemoryFolder and MemoryFile keep content in a tree of in-memory handlers reached through
 * MemoryRootHandler. The item objects hold only a root and a path, and every query goes back to
 * the store or the handler tree, so state does not live in the items themselves. MemoryFileHandler
 * owns each file's MemoryStream, lets in one reader or one writer at a time, and stamps dates when
 * a stream closes; handler errors pass through PrepareException so callers get FileSystem
 * exception types. Licenser keeps the set license key and one parsed license per product version,
 * and ItemPair couples a current item with a target.
 */
using System;

namespace Xceed.FileSystem
{
    public class IsolatedFolder : AbstractFolder
    {
        /// <summary>
        /// Static, so every IsolatedFolder in the process works on the same user store for the
        /// domain, obtained once when the type is initialized; it is internal so other types in the
        /// assembly can reach that same store.
        /// </summary>
        static internal System.IO.IsolatedStorage.
          IsolatedStorageFile m_domainStore =
            System.IO.IsolatedStorage.IsolatedStorageFile.
              GetUserStoreForDomain();

        /// <summary>
        /// Last path segment, empty for the root; the constructor derives it from m_fullName and
        /// the DoName setter keeps the two in step.
        /// </summary>
        private string m_name = string.Empty;
        /// <summary>
        /// Normalized path that always starts and ends with the directory separator, so a child
        /// path is built by plain concatenation of this value and a name.
        /// </summary>
        private string m_fullName = string.Empty;

        // constructors
        //=========================================================================
        public IsolatedFolder(string folderName)
        {
            if (folderName == null)
            {
                throw new ArgumentNullException("folderName");
            }

            // Only trailing whitespace is trimmed; leading spaces stay part of the name, and the
            // invalid-character test runs on the caller's text before any separator rewriting.
            folderName = folderName.TrimEnd();
            if (folderName.IndexOfAny(InvalidChars) != -1)
            {
                throw new ArgumentException("The folder name contains invalid characters.",
                  "folderName");
            }

            // Alternate separators become the primary one, so the prefix and suffix tests below
            // see a single form.
            folderName = folderName.Replace(
              Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
              Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            // Adds a leading separator here and a trailing one next: a name "a" ends up with a
            // separator on each side, a nested path keeps its inner separators, and an empty name
            // becomes a single separator.
            folderName = folderName.StartsWith(Xceed.Utils.Paths.Path.DirectorySeparatorString)
                              ? folderName
                              : Xceed.Utils.Paths.Path.DirectorySeparatorString + folderName;

            folderName = folderName.EndsWith(Xceed.Utils.Paths.Path.DirectorySeparatorString)
                              ? folderName
                              : folderName + Xceed.Utils.Paths.Path.DirectorySeparatorString;


            this.m_fullName = folderName;

            // A lone separator is the isolated store root: it has no name and is flagged in the
            // inherited m_isRoot.
            if (this.m_fullName == Xceed.Utils.Paths.Path.DirectorySeparatorString)
            {
                this.m_name = string.Empty;
                this.m_isRoot = true;
            }
            else
            {
                // Trailing separators are stripped first so GetFileName sees the last segment
                // rather than an empty tail, e.g. a folder nested as "a" then "b" gets the name
                // "b".
                this.m_name = Xceed.Utils.Strings.StringCheck.ReplaceNull(
                  System.IO.Path.GetFileName(this.m_fullName.TrimEnd(Xceed.Utils.Paths.Path.
                                                                      DirectorySeparatorChar)));
            }
        }

        //=========================================================================
        // NOTE: the session from above can be used to provide events sesssion when
        //       adding/removing child items, inside this method
        protected override FileSystemItem[] DoGetChildItems(FileSystemEventsSession session)
        {
            // Lists the direct children from the shared store: the folder path followed by "*"
            // serves as the search pattern, once for files and once for subdirectories. The store
            // returns bare names, so each is appended to FullName, which already ends in a
            // separator.
            try
            {
                System.IO.IsolatedStorage.IsolatedStorageFile storage = m_domainStore;

                string[] fileNames = storage.GetFileNames(IsolatedStorePath.Of(this.FullName) + "*");
                string[] subFolders =
                  storage.GetDirectoryNames(IsolatedStorePath.Of(this.FullName) + "*");

                // Subfolders fill the first slots and files follow, e.g. 2 folders and 3 files put
                // folders at indexes 0-1 and files at 2-4; an empty folder gives an empty array.
                FileSystemItem[] finalList =
                  new FileSystemItem[subFolders.Length + fileNames.Length];

                for (int j = 0; j < subFolders.Length; j++)
                {
                    finalList[j] = new IsolatedFolder(this.FullName + subFolders[j]);
                }


                for (int j = 0; j < fileNames.Length; j++)
                {
                    finalList[subFolders.Length + j] = new IsolatedFile(this.FullName + fileNames[j]);
                }

                return finalList;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException ex)
            {
                // Only isolated storage failures are wrapped with this folder attached; any other
                // exception propagates unchanged.
                throw new FileSystemException("The list of child items could not be retrieved from the folder.",
                  this, ex);
            }
        }


        // setter/getter
        //=========================================================================
        protected override string DoName
        {
            get
            {
                return this.m_name;
            }
            set
            {
                // Setting the current name again does nothing, avoiding a needless copy and
                // delete.
                if (value == Name)
                    return;

                // An existing folder is renamed by copying. A sibling with the new name is created
                // under the same parent, every direct child is moved into it with overwrite
                // allowed, then this folder is deleted and the instance takes the new path.
                if (this.Exists)
                {
                    // ParentFolder.FullName ends with a separator, so appending the new name
                    // yields the sibling path, normalized by the constructor.
                    IsolatedFolder dest = new IsolatedFolder(this.ParentFolder.FullName + value);
                    dest.Create();

                    FileSystemItem[] items = this.GetItems(false);

                    foreach (FileSystemItem source in items)
                    {
                        source.MoveTo(dest, true);
                    }

                    // Deleting only after every move keeps the contents reachable through one of
                    // the two folders at each step.
                    this.Delete();

                    // Both fields are taken from dest so they carry its normalized form, including
                    // the trailing separator.
                    this.m_fullName = dest.FullName;
                    this.m_name = dest.Name;
                }
                else
                {
                    // For a folder not yet in the store only the path changes, so a later Create
                    // makes it under the new name; the value is appended as given, without the
                    // trimming or character checks the constructor applies.
                    this.m_fullName = this.ParentFolder.FullName + value + Xceed.Utils.Paths.Path.
                                                              DirectorySeparatorString;
                    this.m_name = value;
                }
            }
        }
        //=========================================================================
        protected override string DoFullName
        {
            get
            {
                return this.m_fullName;
            }
        }
        //=========================================================================
        protected override bool DoHasAttributes
        {
            // Isolated storage folders expose no attributes or timestamps here: each DoHas
            // property reports false, and the matching accessor throws FileSystemInternalException
            // if it is reached anyway.
            get
            {
                return false;
            }
        }
        //=========================================================================
        protected override System.IO.FileAttributes DoAttributes
        {
            get
            {
                throw new FileSystemInternalException(
                  "DoAttributes should never be called since DoHasAttributes returns false.");
            }
            set
            {
                throw new FileSystemInternalException(
                  "DoAttributes should never be called since DoHasAttributes returns false.");
            }
        }
        //=========================================================================
        protected override bool DoHasCreationDateTime
        {
            get
            {
                return false;
            }
        }
        //=========================================================================
        protected override DateTime DoCreationDateTime
        {
            get
            {
                throw new FileSystemInternalException(
                  "DoCreationDateTime should never be called since DoHasCreationDateTime returns false.");
            }
            set
            {
                throw new FileSystemInternalException(
                  "DoCreationDateTime should never be called since DoHasCreationDateTime returns false.");
            }
        }
        //=========================================================================
        protected override bool DoHasLastWriteDateTime
        {
            get
            {
                return false;
            }
        }
        //=========================================================================
        protected override DateTime DoLastWriteDateTime
        {
            get
            {
                throw new FileSystemInternalException(
                  "DoLastWriteDateTime should never be called since DoHasLastWriteDateTime returns false.");
            }
            set
            {
                throw new FileSystemInternalException(
                  "DoLastWriteDateTime should never be called since DoHasLastWriteDateTime returns false.");
            }
        }
        //=========================================================================
        protected override bool DoHasLastAccessDateTime
        {
            get
            {
                return false;
            }
        }
        //=========================================================================
        protected override DateTime DoLastAccessDateTime
        {
            get
            {
                throw new FileSystemInternalException(
                  "DoLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false.");
            }
            set
            {
                throw new FileSystemInternalException(
                  "DoLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false.");
            }
        }
        //=========================================================================
        protected override AbstractFolder DoParentFolder
        {
            get
            {
                // Trailing separators are removed so GetDirectoryName treats this folder as the
                // last segment; for the root this leaves an empty string and the getter returns
                // null.
                string thisPath = this.FullName.TrimEnd(
                  Xceed.Utils.Paths.Path.DirectorySeparatorChar);
                if (thisPath.Length != 0)
                {
                    string dir = string.Empty;

                    try
                    {
                        // For a nested path the directory part goes to the constructor, which adds
                        // the trailing separator back; an empty result also yields null rather
                        // than a folder.
                        dir = Xceed.Utils.Strings.StringCheck.ReplaceNull(
                          System.IO.Path.GetDirectoryName(thisPath));
                    }
                    catch (System.IO.PathTooLongException ex)
                    {
                        // Path-length failures surface as FileSystemIOException with no item
                        // attached.
                        throw new FileSystemIOException(
                          "The parent folder's full name is too long for folder : " + this.FullName,
                          null, ex);
                    }

                    if ((dir != null) && (dir.Length != 0))
                        return new IsolatedFolder(dir);
                }

                return null;
            }
        }
        //=========================================================================
        protected override AbstractFolder DoRootFolder
        {
            get
            {
                // An empty name normalizes to a single separator in the constructor, which marks
                // the instance as root.
                return new IsolatedFolder(string.Empty);
            }
        }
        //=========================================================================
        protected override bool DoExists
        {
            get
            {
                // The root is not looked up in the store and always counts as existing.
                if (this.IsRoot)
                    return true;

                try
                {
                    string thisPath = this.FullName.TrimEnd(
                      Xceed.Utils.Paths.Path.DirectorySeparatorChar);
                    // The folder's own path, without its trailing separator, is used as the search
                    // pattern, so a non-empty result means an entry with exactly that name is
                    // present in its parent.
                    return m_domainStore.GetDirectoryNames(IsolatedStorePath.Of(thisPath)).Length != 0;
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    // A missing parent path or a store error is read as does-not-exist rather than
                    // thrown.
                    return false;
                }
                catch (System.IO.IsolatedStorage.IsolatedStorageException)
                {
                    return false;
                }
                // Mono's store gives this when the parent folder does not exist.
                catch (System.IndexOutOfRangeException)
                {
                    return false;
                }
            }
        }
        //=========================================================================
        protected override IBatchUpdateable BatchUpdateable
        {
            get
            {
                // if the IBatchUpdateable interface is implemented to provide a batching mechanism,
                // you must return this (or an object handled by this, if this object is actually a
                // proxy.
                return null;
            }
        }
        //=========================================================================
        protected internal override void DoCreate(FileSystemEventsSession session)
        {
            // Fails with ItemAlreadyExistsException before touching the store; a missing parent is
            // treated as an internal error, so ancestors must be created first, while a null
            // parent skips that check.
            if (this.Exists)
                throw new ItemAlreadyExistsException(this);

            if (this.ParentFolder != null && !this.ParentFolder.Exists)
            {
                throw new FileSystemInternalException(
                  "An unexpected attempt was made to create an item in a folder that does not exist.",
                  this);
            }

            try
            {
                // The trailing separator is dropped before the path is handed to CreateDirectory;
                // store failures come back wrapped with this folder attached.
                string thisPath = this.FullName.TrimEnd(Xceed.Utils.Paths.Path.
                                                          DirectorySeparatorChar);

                m_domainStore.CreateDirectory(IsolatedStorePath.Of(thisPath));
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException ex)
            {
                throw new FileSystemException(
                  "The physical folder represented by the item could not be created.", this, ex);
            }
        }
        //=========================================================================
        protected override void DoRefresh(FileSystemEventsSession session)
        {
            // Nothing besides the path is cached, so refreshing only confirms that the folder
            // still exists.
            if (!this.Exists)
            {
                throw new ItemDoesNotExistException(this);
            }
        }
        //=========================================================================
        protected override AbstractFile DoGetFile(FileSystemEventsSession session, string fileName)
        {
            // FullName ends with a separator, so this forms a direct child path; the file need not
            // exist yet.
            return new IsolatedFile(this.FullName + fileName);
        }
        //=========================================================================
        protected override AbstractFolder DoGetFolder(FileSystemEventsSession session, string folderName)
        {
            // The child's constructor normalizes the combined path and rejects invalid characters.
            return new IsolatedFolder(this.FullName + folderName);
        }
        //=========================================================================
        public override bool IsSameAs(FileSystemItem target)
        {
            if (target == null)
                return false;

            // Matches only another IsolatedFolder, by an exact, case-sensitive comparison of the
            // normalized full names.
            return (target is IsolatedFolder) && (this.FullName == target.FullName);
        }
        //=========================================================================
        protected override bool IsPathRooted(string path)
        {
            // Every path is treated as relative to this folder, so callers always combine it with
            // FullName.
            return false;
        }
        //=========================================================================
        protected internal override void DoDelete(FileSystemEventsSession session)
        {
            // Requires the folder to exist. IsolatedStorageFile.DeleteDirectory removes only an
            // empty directory, so children must be deleted first, and the failure for a non-empty
            // folder comes back wrapped in FileSystemException.
            if (!this.Exists)
                throw new ItemDoesNotExistException(this);

            try
            {
                string thisPath = this.FullName.TrimEnd(Xceed.Utils.Paths.Path.DirectorySeparatorChar);
                m_domainStore.DeleteDirectory(IsolatedStorePath.Of(thisPath));
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException ex)
            {
                throw new FileSystemException(
                  "The physical folder represented by the item could not be deleted.", this, ex);
            }
        }
    }


}

namespace Xceed.FileSystem
{
    /// <summary>
    /// Mutable pair linking an item with its corresponding target item; the constructor stores both
    /// as given, with no checks, and the public fields can be changed afterwards.
    /// </summary>
    public class ItemPair
    {
        public ItemPair(FileSystemItem currentItem, FileSystemItem targetItem)
        {
            this.current = currentItem;
            this.target = targetItem;
        }

        public FileSystemItem current;
        public FileSystemItem target;
    }

}


namespace Xceed.FileSystem
{
    /// <summary>
    /// Holds the license key set by the application and a process-wide list of parsed licenses.
    /// </summary>
    public static class Licenser
    {
        // sets the license key and validate the license
        //=========================================================================
        public static string
          LicenseKey
        {
            get
            {
                return _licenseKey;
            }
            // CreateNewLicense runs before the key is stored, so if it throws for a key, the
            // previous key stays in place.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("LicenseKey");

                CreateNewLicense(value);

                _licenseKey = value;
            }
        }

        //=========================================================================
        internal static void VerifyLicense()
        {

        }

        //=========================================================================
        private static void CreateNewLicense(string licenseKey)
        {
            // The license is built outside the lock. Inside the lock, an entry with the same
            // product and major and minor version is replaced, so the list holds at most one
            // license per product version, and setting the same key twice still leaves one entry.
            Xceed.Utils.Licensing.XceedLicense license = FileSystemLicense.CreateLicense(licenseKey, typeof(Xceed.FileSystem.Licenser));

            lock (((System.Collections.ICollection)LicenseList).SyncRoot)
            {
                foreach (FileSystemLicense fileSystemLicense in LicenseList)
                {
                    if ((fileSystemLicense.Product == license.Product) &&
                        (fileSystemLicense.VersionMajor == license.VersionMajor) &&
                        (fileSystemLicense.VersionMinor == license.VersionMinor))
                    {
                        LicenseList.Remove(fileSystemLicense);
                        // Leaving the loop right after Remove is required, since changing a List
                        // during foreach would make the next enumeration step throw.
                        break;
                    }
                }

                LicenseList.Add(license);
            }
        }

        /// <summary>
        /// Read and changed only inside the lock on its SyncRoot in CreateNewLicense.
        /// </summary>
        private static System.Collections.Generic.List<Xceed.Utils.Licensing.XceedLicense> LicenseList
          = new System.Collections.Generic.List<Xceed.Utils.Licensing.XceedLicense>();
        /// <summary>
        /// Starts empty, and the getter returns that until a key is set.
        /// </summary>
        private static string _licenseKey = string.Empty;
    }
}

namespace Xceed.FileSystem
{
    /// <summary>
    /// File item over the in-memory handler tree: the instance keeps only its root handler and its
    /// path relative to that root, and each member looks the handler up again through
    /// m_root.GetFile.
    /// </summary>
    public class MemoryFile : AbstractFile
    {
        private MemoryRootHandler m_root;
        /// <summary>
        /// Root-relative path, so DoFullName is the root's full name followed by this value.
        /// </summary>
        private string m_fileName;

        // constructors
        //=========================================================================
        public MemoryFile()
        {
            // A fresh root handler gives this file a private tree of its own; GetFile with no name
            // supplies the file handler, whose name becomes the relative path.
            this.m_root = new MemoryRootHandler();
            MemoryFileHandler fileHandler = this.m_root.GetFile();
            this.m_fileName = fileHandler.Name;
        }
        //=========================================================================
        public MemoryFile(string fullName)
        {
            if (fullName == null)
                throw new ArgumentNullException("fullName");

            if (fullName.Length == 0)
                throw new ArgumentException("The memory file name cannot be empty.", "fullName");

            fullName =
              fullName.Replace(Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
              Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            // GetRoot receives the path by reference; whatever it leaves in fullName is then
            // resolved as a file under the returned root.
            this.m_root = MemoryRootHandler.GetRoot(ref fullName);
            MemoryFileHandler fileHandler = this.m_root.GetFile(fullName);
            // Kept relative to the root: the handler's full name minus the root's full-name
            // prefix, which relies on the handler's full name starting with that prefix.
            this.m_fileName = fileHandler.FullName.Substring(this.m_root.FullName.Length);
        }
        //=========================================================================
        public MemoryFile(string rootName, string fullName)
        {
            if (rootName == null)
                throw new ArgumentNullException("rootName");
            if (fullName == null)
                throw new ArgumentNullException("fullName");

            if (rootName.Length == 0)
                throw new ArgumentException(
                  "The virtual memory drive name cannot be empty.", "rootName");
            if (fullName.Length == 0)
                throw new ArgumentException("The memory file name cannot be empty.", "fullName");

            fullName =
              fullName.Replace(Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
                Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            // Here the root is chosen by name and fullName is taken as a path inside it.
            this.m_root = MemoryRootHandler.GetRoot(rootName);
            MemoryFileHandler fileHandler = this.m_root.GetFile(fullName);
            this.m_fileName = fileHandler.FullName.Substring(this.m_root.FullName.Length);
        }

        internal MemoryFile(MemoryFileHandler handler)
        {
            // Wraps an existing handler; the relative path is computed the same way as in the
            // public constructors.
            this.m_root = handler.Root;
            this.m_fileName = handler.FullName.Substring(this.m_root.FullName.Length);
        }
        //=========================================================================
        protected override string DoName
        {
            get
            {
                return m_root.GetFile(m_fileName).Name;
            }
            set
            {
                // Renaming goes through the handler. On a name clash, the rename fails only if
                // this file exists; for a file not yet created, the instance is repointed at the
                // parent's handler for the new name and so names that item instead.
                MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
                try
                {
                    handler.Name = value;
                }
                catch (ItemAlreadyExistsException)
                {
                    if (handler.Exists)
                        throw;

                    handler = handler.Parent.GetFile(value);
                }

                // Recomputed from the handler so it reflects the final name in either case.
                m_fileName = handler.FullName.Substring(this.m_root.FullName.Length);
            }
        }
        //=========================================================================
        protected override string DoFullName
        {
            get
            {
                return this.m_root.FullName + this.m_fileName;
            }
        }
        //=========================================================================
        protected override System.IO.FileAttributes DoAttributes
        {
            get
            {
                return this.m_root.GetFile(this.m_fileName).Attributes;
            }
            set
            {
                // For a file that does not exist yet, KnowsAttributes is raised first so the
                // handler records this as a preset value; Create clears the flag once the file is
                // made.
                MemoryFileHandler fileHandle = this.m_root.GetFile(this.m_fileName);
                if (!fileHandle.Exists)
                    fileHandle.KnowsAttributes = true;

                fileHandle.Attributes = value;
            }
        }
        //=========================================================================
        protected override DateTime DoCreationDateTime
        {
            get
            {
                return this.m_root.GetFile(this.m_fileName).CreationDateTime;
            }
            set
            {
                // Marking the time as known before the file exists makes Create keep this value
                // instead of stamping the current time.
                MemoryFileHandler fileHandle = this.m_root.GetFile(this.m_fileName);
                if (!fileHandle.Exists)
                    fileHandle.KnowsCreationTime = true;

                fileHandle.CreationDateTime = value;
            }
        }
        //=========================================================================
        protected override DateTime DoLastWriteDateTime
        {
            get
            {
                return this.m_root.GetFile(this.m_fileName).LastWriteDateTime;
            }
            set
            {
                // Same preset rule as for the creation time: a last write time set before creation
                // survives Create.
                MemoryFileHandler fileHandle = this.m_root.GetFile(this.m_fileName);
                if (!fileHandle.Exists)
                    fileHandle.KnowsLastWriteTime = true;

                fileHandle.LastWriteDateTime = value;
            }
        }
        //=========================================================================
        protected override DateTime DoLastAccessDateTime
        {
            get
            {
                return this.m_root.GetFile(this.m_fileName).LastAccessDateTime;
            }
            set
            {
                // Same preset rule: a last access time set before creation survives Create.
                MemoryFileHandler fileHandle = this.m_root.GetFile(this.m_fileName);
                if (!fileHandle.Exists)
                    fileHandle.KnowsLastAccessTime = true;

                fileHandle.LastAccessDateTime = value;
            }
        }
        //=========================================================================
        protected override AbstractFolder DoParentFolder
        {
            get
            {
                // Wraps the handler's parent folder handler in a new MemoryFolder each time it is
                // read.
                return new MemoryFolder(
                  this.m_root.GetFile(this.m_fileName).Parent);
            }
        }
        //=========================================================================
        protected override AbstractFolder DoRootFolder
        {
            get
            {
                return new MemoryFolder(this.m_root);
            }
        }
        //=========================================================================
        protected override bool DoExists
        {
            get
            {
                return this.m_root.GetFile(this.m_fileName).Exists;
            }
        }
        //=========================================================================
        protected override IBatchUpdateable BatchUpdateable
        {
            get
            {
                // MemoryFile cannot use a form of batch updates.

                // if the IBatchUpdateable interface is implemented to provide a batching mechanism,
                // you must return this (or an object handled by this, if this object is actually a
                // proxy.
                return null;
            }
        }
        //=========================================================================
        protected internal override void DoCreate(FileSystemEventsSession session)
        {
            // The handler decides existence. Creation is refused when the file already exists or
            // its parent folder does not, and handler failures are mapped by PrepareException.
            MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
            if (handler.Exists)
                throw new ItemAlreadyExistsException(this);

            if (!handler.Parent.Exists)
            {
                throw new FileSystemInternalException(
                  "An unexpected attempt was made to create an item in a folder that does not exist.",
                  this);
            }

            try
            {
                handler.Create();
            }
            catch (Exception ex)
            {
                throw PrepareException(ex);
            }
        }
        //=========================================================================
        protected internal override void DoDelete(FileSystemEventsSession session)
        {
            // Existence is checked before the read-only flag, so a missing file reports
            // ItemDoesNotExistException and an existing read-only file reports
            // ItemIsReadOnlyException.
            MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
            if (!handler.Exists)
                throw new ItemDoesNotExistException(this);
            if ((handler.Attributes & System.IO.FileAttributes.ReadOnly) ==
              System.IO.FileAttributes.ReadOnly)
            {
                throw new ItemIsReadOnlyException(this);
            }

            try
            {
                handler.Delete();
            }
            catch (Exception ex)
            {
                throw PrepareException(ex);
            }
        }
        //=========================================================================
        protected override void DoRefresh(FileSystemEventsSession session)
        {
            //there is nothing further to refresh
        }
        //=========================================================================
        public override bool IsSameAs(FileSystemItem target)
        {
            if (target == null)
                return false;

            // Only another MemoryFile can match. Full names include the root part, so equal
            // relative paths under different roots differ.
            if (!(target is MemoryFile))
                return false;

            return (this.FullName == target.FullName);
        }
        //=========================================================================
        protected override bool IsPathRooted(string path)
        {
            // Separators are normalized first. A path starting with the separator is taken as
            // relative to the memory root, not rooted; otherwise it counts as rooted only when
            // System.IO.Path.GetPathRoot finds a non-empty root.
            path = path.Replace(Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
                                Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            if (path.StartsWith(Xceed.Utils.Paths.Path.DirectorySeparatorString))
                return false;

            string root = string.Empty;

            try
            {
                root = System.IO.Path.GetPathRoot(path);
            }
            catch (System.IO.PathTooLongException ex)
            {
                throw new FileSystemIOException("The root's full name is too long for item : " +
                                                path, null, ex);
            }

            return ((root != null) && (root.Length > 0));
        }
        //=========================================================================
        protected override long DoSize
        {
            get
            {
                // Size is only available for an existing file; the handler reports its stream
                // length.
                MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
                if (!handler.Exists)
                    throw new ItemDoesNotExistException(this);

                return handler.Size;
            }
        }
        //=========================================================================
        protected override System.IO.Stream
          DoOpenRead(FileSystemEventsSession session, System.IO.FileShare share, System.IO.FileOptions fileOptions)
        {
            // Existence is checked first. The handler then allows a single reader and no writer,
            // and its NotSupportedException on a conflict becomes FileSystemNotSupportedException
            // through PrepareException.
            MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
            if (!handler.Exists)
                throw new ItemDoesNotExistException(this);

            try
            {
                return handler.OpenRead(share);
            }
            catch (Exception ex)
            {
                throw PrepareException(ex);
            }
        }
        //=========================================================================
        protected override System.IO.Stream DoOpenWrite(
          FileSystemEventsSession session, bool overwrite, System.IO.FileShare share, System.IO.FileOptions fileOptions)
        {
            // Writing also needs the file not to be read-only; the handler then allows a single
            // writer and no reader.
            MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
            if (!handler.Exists)
                throw new ItemDoesNotExistException(this);
            if ((handler.Attributes & System.IO.FileAttributes.ReadOnly) ==
              System.IO.FileAttributes.ReadOnly)
            {
                throw new ItemIsReadOnlyException(this);
            }

            try
            {
                return handler.OpenWrite(overwrite, share);
            }
            catch (Exception ex)
            {
                throw PrepareException(ex);
            }
        }
        //=========================================================================
        public byte[] ToArray()
        {
            // Returns null for a missing file instead of throwing, unlike DoSize and the open
            // methods; otherwise it returns the handler's array of the whole content.
            byte[] bytes = null;

            MemoryFileHandler handler = this.m_root.GetFile(this.m_fileName);
            if (handler.Exists)
                bytes = handler.ToArray();

            return bytes;
        }

        //=========================================================================
        private Exception PrepareException(Exception except)
        {
            // A FileSystemException keeps its type and gains this file as its item only when it
            // has none. A NotSupportedException, such as from a second open of the same file, is
            // wrapped. Other exceptions pass through only if ExceptionFilter deems them public,
            // and otherwise become FileSystemInternalException.
            FileSystemException fe = except as FileSystemException;
            if (fe != null)
            {
                if (fe.Item == null)
                {
                    fe.Item = this;
                }

                return fe;
            }

            if (except is NotSupportedException)
                return new FileSystemNotSupportedException(this, except);

            if (Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException(except))
                return except;

            return new FileSystemInternalException(this, except);
        }
    }

}

namespace Xceed.FileSystem
{
    /// <summary>
    /// Holds the content and open-stream bookkeeping for one in-memory file; MemoryFile instances
    /// reach it through the root handler and do not keep a reference to it.
    /// </summary>
    internal class MemoryFileHandler : MemoryHandler
    {
        // private members
        //=========================================================================
        private System.IO.MemoryStream m_stream;

        // private members
        private int m_readRef;
        /// <summary>
        /// m_readRef and m_writeRef count open streams; OpenRead and OpenWrite refuse to open while
        /// either is non-zero, so at most one of them is 1 at a time and OnClosingStream can tell
        /// which kind closed.
        /// </summary>
        private int m_writeRef;

        // constructors
        //=========================================================================
        public MemoryFileHandler(MemoryFolderHandler parent, string name)
          : base(parent, name)
        {
        }
        //=========================================================================
        public MemoryFileHandler(MemoryFolderHandler parent)
          : base(parent, string.Empty)
        {
            // A handler created without a name gets one from its hash code, e.g. a hash code of
            // 123 gives "MF123.dat".
            ForceName("MF" + this.GetHashCode() + ".dat");
        }

        /// <summary>
        /// If a stream is still held, the finalizer empties and closes it, as Delete does.
        /// </summary>
        ~MemoryFileHandler()
        {
            if (m_stream != null)
            {
                m_stream.SetLength(0);
                m_stream.Close();
                m_stream = null;
            }
        }

        //=========================================================================
        public override string FullName
        {
            get
            {
                // Built by prefixing the parent's full name directly to this name, with no
                // separator inserted.
                return Parent.FullName + Name;
            }
        }
        //=========================================================================
        public override System.IO.FileAttributes Attributes
        {
            get
            {
                return base.Attributes;
            }
            set
            {
                // Making the file read-only is refused while a write stream is open; clearing the
                // flag or setting other flags is always passed on.
                if (((value & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly) && (this.m_writeRef > 0))
                    throw new FileSystemException("A MemoryFile cannot be set read-only while it is opened for writing");

                base.Attributes = value;
            }
        }
        //=========================================================================
        public long Size
        {
            get
            {
                // A file never created or already deleted has no stream and reports size 0.
                if (this.m_stream == null)
                    return 0;

                return this.m_stream.Length;
            }
        }
        //=========================================================================
        public override void Create()
        {
            // Creation gives an empty stream and stamps every timestamp not preset through the
            // Knows flags with one shared current time, so unset dates come out equal.
            this.m_exists = true;
            this.m_stream = new System.IO.MemoryStream();

            // Setting the dates to 'now'.
            DateTime now = DateTime.Now;

            if (!this.KnowsCreationTime)
                this.CreationDateTime = now;

            if (!this.KnowsLastAccessTime)
                this.LastAccessDateTime = now;

            if (!this.KnowsLastWriteTime)
                this.LastWriteDateTime = now;

            // We must reset the knownXXX members,
            // otherwise that info will be kept in the Parent hashtable.
            this.KnowsAttributes = false;
            this.KnowsCreationTime = false;
            this.KnowsLastAccessTime = false;
            this.KnowsLastWriteTime = false;

            // The parent is told about the new child last, after the handler is fully set up.
            MemoryFolderHandler parent = this.Parent;
            if (parent != null)
                parent.ChildFileCreated(this);
        }
        //=========================================================================
        public override void Delete()
        {
            // Dates go back to DateTime.MinValue and the stream is emptied and released, so Size
            // reports 0 afterwards; the parent is notified last.
            this.m_exists = false;

            this.CreationDateTime = DateTime.MinValue;
            this.LastAccessDateTime = DateTime.MinValue;
            this.LastWriteDateTime = DateTime.MinValue;

            if (m_stream != null)
            {
                m_stream.SetLength(0);
                m_stream.Close();
                m_stream = null;
            }

            MemoryFolderHandler parent = this.Parent;
            if (parent != null)
                parent.ChildFileDeleted(this);
        }
        //=========================================================================
        public System.IO.Stream OpenRead(System.IO.FileShare share)
        {
            // A reader is refused while a writer is open or while another reader is, so at most
            // one stream exists for the file at any time.
            if (this.m_writeRef > 0)
                throw new NotSupportedException(
                  "Cannot read and write from a MemoryFile.");

            if (this.m_readRef > 0)
                throw new NotSupportedException(
                  "Cannot open a MemoryFile for reading more than once at a time.");

            // Each read starts at the beginning of the shared stream.
            m_stream.Seek(0, System.IO.SeekOrigin.Begin);

            Xceed.Utils.Streams.MemoryHandlerStream mem =
              new Xceed.Utils.Streams.MemoryHandlerStream(m_stream, true, false);

            // The count rises only once the wrapper exists; OnClosingStream, hooked to
            // ClosingStream, brings it back down when the caller closes the returned stream.
            this.m_readRef++;
            mem.ClosingStream +=
              new Xceed.Utils.Streams.ClosingStreamEventHandler(OnClosingStream);

            return mem;
        }
        //=========================================================================
        public System.IO.Stream OpenWrite(bool overwrite, System.IO.FileShare share)
        {
            if (this.m_readRef > 0)
                throw new NotSupportedException(
                  "Cannot read and write from a MemoryFile.");

            if (this.m_writeRef > 0)
                throw new NotSupportedException(
                  "Cannot open a MemoryFile for writing more than once at a time.");

            // Overwrite discards the old stream and starts an empty one, so the file length drops
            // to 0; otherwise writes append at the current end.
            if (overwrite)
            {
                m_stream.Close();

                m_stream = new System.IO.MemoryStream();
            }
            else
            {
                m_stream.Seek(0, System.IO.SeekOrigin.End);
            }

            Xceed.Utils.Streams.MemoryHandlerStream mem =
              new Xceed.Utils.Streams.MemoryHandlerStream(m_stream, false, true);

            this.m_writeRef++;
            mem.ClosingStream +=
              new Xceed.Utils.Streams.ClosingStreamEventHandler(OnClosingStream);

            return mem;
        }
        //=========================================================================
        public byte[] ToArray()
        {
            // Null when no stream exists; MemoryStream.ToArray returns a copy, so later writes do
            // not change the returned bytes.
            byte[] bytes = null;
            if (m_stream != null)
                bytes = m_stream.ToArray();

            return bytes;
        }
        //=========================================================================
        private void OnClosingStream(object sender, EventArgs args)
        {
            // The closed stream was a reader whenever m_readRef is positive, since a reader and a
            // writer never coexist. Closing a reader updates the last access time; closing a
            // writer updates both the last access and last write times with one shared value.
            DateTime now = DateTime.Now;

            if (m_readRef > 0)
            {
                m_readRef--;
                if (m_readRef <= 0)
                {
                    this.LastAccessDateTime = now;
                }
            }
            else
            {
                this.m_writeRef--;
                if (m_writeRef <= 0)
                {
                    this.LastAccessDateTime = now;
                    this.LastWriteDateTime = now;
                }
            }
        }
    }

}

namespace Xceed.FileSystem
{
    /// <summary>
    /// Folder item over the in-memory handler tree, built like MemoryFile: a root handler plus a
    /// root-relative path, where an empty path means the root itself.
    /// </summary>
    public class MemoryFolder : AbstractFolder
    {
        private MemoryRootHandler m_root;
        private string m_folderName;

        // constructors
        //=========================================================================
        public MemoryFolder()
        {
            // A new root handler gives a private tree, and this instance is its root.
            this.m_root = new MemoryRootHandler();
            this.m_folderName = string.Empty;
            this.m_isRoot = true;
        }
        //=========================================================================
        public MemoryFolder(string fullName)
        {
            if (fullName == null)
                throw new ArgumentNullException("fullName");

            if (fullName.Length == 0)
                throw new ArgumentException("The memory folder name cannot be empty.", "fullName");

            fullName = fullName.Replace(
              Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
              Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            // After GetRoot, an empty remainder means the path named only the root, so no folder
            // lookup is done.
            this.m_root = MemoryRootHandler.GetRoot(ref fullName);
            if (fullName.Length == 0)
            {
                this.m_folderName = string.Empty;
            }
            else
            {
                MemoryFolderHandler handler = this.m_root.GetFolder(fullName);
                this.m_folderName = handler.FullName.Substring(this.m_root.FullName.Length);
            }

            this.m_isRoot = (this.m_folderName.Length == 0);
        }
        //=========================================================================
        public MemoryFolder(string rootName, string fullPath)
        {
            if (rootName == null)
                throw new ArgumentNullException("rootName");
            if (fullPath == null)
                throw new ArgumentNullException("fullPath");

            if (rootName.Length == 0)
                throw new ArgumentException(
                  "The virtual memory drive name cannot be empty.", "rootName");

            fullPath = fullPath.Replace(
              Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
              Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            // Unlike the single-argument form, an empty fullPath is allowed here and is resolved
            // through GetFolder; m_isRoot then follows from the resulting relative name.
            this.m_root = MemoryRootHandler.GetRoot(rootName);
            MemoryFolderHandler handler = this.m_root.GetFolder(fullPath);
            this.m_folderName = handler.FullName.Substring(this.m_root.FullName.Length);

            this.m_isRoot = (this.m_folderName.Length == 0);
        }

        internal MemoryFolder(MemoryFolderHandler handler)
        {
            this.m_root = handler.Root;
            this.m_folderName = handler.FullName.Substring(this.m_root.FullName.Length);

            this.m_isRoot = (this.m_folderName.Length == 0);
        }
        //=========================================================================
        protected override string DoName
        {
            get
            {
                return m_root.GetFolder(this.m_folderName).Name;
            }
            set
            {
                MemoryFolderHandler handler = this.m_root.GetFolder(this.m_folderName);
                try
                {
                    // As in MemoryFile, a name clash on a folder that does not exist repoints this
                    // instance instead of failing. Here the lookup is GetFolder on the handler's
                    // parent.
                    handler.Name = value;
                }
                catch (ItemAlreadyExistsException)
                {
                    if (handler.Exists)
                        throw;

                    handler = handler.Parent.GetFolder(value);
                }

                m_folderName = handler.FullName.Substring(this.m_root.FullName.Length);
            }
        }
        //=========================================================================
        protected override string DoFullName
        {
            get
            {
                return this.m_root.FullName + this.m_folderName;
            }
        }
        //=========================================================================
        protected override System.IO.FileAttributes DoAttributes
        {
            get
            {
                // The Directory flag is always added on read, so a folder reports it whatever was
                // stored; the setter stores the value unchanged.
                return this.m_root.GetFolder(this.m_folderName).Attributes |
                  System.IO.FileAttributes.Directory;
            }
            set
            {
                this.m_root.GetFolder(this.m_folderName).Attributes = value;
            }
        }
        //=========================================================================
        protected override DateTime DoCreationDateTime
        {
            get
            {
                return this.m_root.GetFolder(this.m_folderName).CreationDateTime;
            }
            set
            {
                // Folder date setters write straight to the handler with no Knows flags, unlike
                // MemoryFile.
                this.m_root.GetFolder(this.m_folderName).CreationDateTime = value;
            }
        }
        //=========================================================================
        protected override DateTime DoLastWriteDateTime
        {
            get
            {
                return this.m_root.GetFolder(this.m_folderName).LastWriteDateTime;
            }
            set
            {
                this.m_root.GetFolder(this.m_folderName).LastWriteDateTime = value;
            }
        }
        //=========================================================================
        protected override DateTime DoLastAccessDateTime
        {
            get
            {
                return this.m_root.GetFolder(this.m_folderName).LastAccessDateTime;
            }
            set
            {
                this.m_root.GetFolder(this.m_folderName).LastAccessDateTime = value;
            }
        }
        //=========================================================================
        protected override AbstractFolder DoParentFolder
        {
            get
            {
                // A handler with no parent yields a null parent folder.
                MemoryFolderHandler handler = this.m_root.GetFolder(this.m_folderName);
                if (handler.Parent == null)
                    return null;

                return new MemoryFolder(handler.Parent);
            }
        }
        //=========================================================================
        protected override AbstractFolder DoRootFolder
        {
            get
            {
                // The root returns itself rather than a new wrapper.
                if (this.IsRoot)
                    return this;

                return new MemoryFolder(this.m_root);
            }
        }
        //=========================================================================
        protected override bool DoExists
        {
            get
            {
                return this.m_root.GetFolder(this.m_folderName).Exists;
            }
        }
        //=========================================================================
        protected override IBatchUpdateable BatchUpdateable
        {
            get
            {
                // MemoryFolder cannot use a form of batch updates.

                // if the IBatchUpdateable interface is implemented to provide a batching mechanism,
                // you must return this (or an object handled by this, if this object is actually a
                // proxy.
                return null;
            }
        }
        //=========================================================================
        protected internal override void DoCreate(FileSystemEventsSession session)
        {
            MemoryFolderHandler handler = this.m_root.GetFolder(this.m_folderName);
            if (handler.Exists)
                throw new ItemAlreadyExistsException(this);

            // A missing parent is an internal error, so ancestors must be created first; a null
            // parent skips this check.
            if ((handler.Parent != null) && (!handler.Parent.Exists))
            {
                throw new FileSystemInternalException(
                  "An unexpected attempt was made to create an item in a folder that does not exist.",
                  this);
            }

            try
            {
                handler.Create();
            }
            catch (Exception ex)
            {
                throw PrepareException(ex);
            }
        }
        //=========================================================================
        protected internal override void DoDelete(FileSystemEventsSession session)
        {
            MemoryFolderHandler handler = this.m_root.GetFolder(this.m_folderName);

            if (!handler.Exists)
                throw new ItemDoesNotExistException(this);
            // Read-only folders cannot be deleted; what happens to their children is left to the
            // handler's Delete.
            if ((handler.Attributes & System.IO.FileAttributes.ReadOnly) ==
              System.IO.FileAttributes.ReadOnly)
            {
                throw new ItemIsReadOnlyException(this);
            }

            try
            {
                handler.Delete();
            }
            catch (Exception ex)
            {
                throw PrepareException(ex);
            }
        }
        //=========================================================================
        protected override void DoRefresh(FileSystemEventsSession session)
        {
            // there is nothing further to refresh
        }
        //=========================================================================
        public override bool IsSameAs(FileSystemItem target)
        {
            if (target == null)
                return false;

            if (!(target is MemoryFolder))
                return false;

            // Only another MemoryFolder can match, by full name including the root part.
            return (this.FullName == target.FullName);
        }
        //=========================================================================
        protected override bool IsPathRooted(string path)
        {
            // Same rule as MemoryFile.IsPathRooted: a leading separator means relative to the
            // memory root, otherwise a non-empty GetPathRoot means rooted.
            path = path.Replace(Xceed.Utils.Paths.Path.AltDirectorySeparatorChar,
                                Xceed.Utils.Paths.Path.DirectorySeparatorChar);

            if (path.StartsWith(Xceed.Utils.Paths.Path.DirectorySeparatorString))
                return false;

            string root = string.Empty;

            try
            {
                root = System.IO.Path.GetPathRoot(path);
            }
            catch (System.IO.PathTooLongException ex)
            {
                throw new FileSystemIOException("The root's full name is too long for item : " +
                                                path, null, ex);
            }

            return ((root != null) && (root.Length > 0));
        }
        //=========================================================================
        // NOTE: the session from above can be used to provide events sesssion when
        //       adding/removing child items, inside this method
        protected override FileSystemItem[] DoGetChildItems(FileSystemEventsSession session)
        {
            // Each child handler becomes a new item in the handler's order; anything that is not a
            // file handler is treated as a folder handler.
            MemoryHandler[] handlers =
              m_root.GetFolder(this.m_folderName).GetChildItems();

            FileSystemItem[] items = new FileSystemItem[handlers.Length];

            for (int i = 0; i < handlers.Length; i++)
            {
                MemoryFileHandler fHandler = handlers[i] as MemoryFileHandler;
                if (fHandler == null)
                {
                    items[i] = new MemoryFolder(handlers[i] as MemoryFolderHandler);
                }
                else
                {
                    items[i] = new MemoryFile(fHandler);
                }
            }

            return items;
        }
        //=========================================================================
        protected override AbstractFile DoGetFile(FileSystemEventsSession session, string name)
        {
            // Looks the name up under this folder's handler; no existence check is made, so
            // callers test Exists on the returned item.
            MemoryFileHandler fileHandler = this.m_root.GetFolder(
              this.m_folderName).GetFile(name);
            return new MemoryFile(fileHandler);
        }
        //=========================================================================
        protected override AbstractFolder DoGetFolder(FileSystemEventsSession session, string name)
        {
            // Same lookup for a subfolder, again with no existence check.
            MemoryFolderHandler folderHandler = this.m_root.GetFolder(
            this.m_folderName).GetFolder(name);
            return new MemoryFolder(folderHandler);
        }

        //=========================================================================
        private Exception PrepareException(Exception except)
        {
            // Same mapping as MemoryFile.PrepareException, with this folder attached as the item
            // when the exception has none.
            FileSystemException fe = except as FileSystemException;
            if (fe != null)
            {
                if (fe.Item == null)
                {
                    fe.Item = this;
                }

                return fe;
            }

            if (except is NotSupportedException)
                return new FileSystemNotSupportedException(this, except);

            if (Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException(except))
                return except;

            return new FileSystemInternalException(this, except);
        }
    }

}
