using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using App;
using Ixnerix.Breezer.Services;
using Ixnerix.Solvorix.Core;
using Ixnerix.Shared.Licensing;
using Color=System.Windows.Media.Color;
using Gateway = Ixnerix.Solvorix.Core.Gateway;

namespace Ixnerix.Breezer.Services {

    /// <summary>
    /// Manages tags
    /// </summary>
    public sealed class TagService : ServiceBase {

        #region Static Data
        /// <summary>
        /// Uncreative names for generating tags
        /// </summary>
        private static List<string> FirstNames = new List<string> {
            "Albert", "Craig", "Jason", "Mandy",
            "Sally", "Tom", "Wanda", "Yong"
        };

        /// <summary>
        /// Uncreative names for generating tags
        /// </summary>
        private static List<string> MiddleName = new List<string> {
            "Alfred", "Bradley", "Carl", "Derek", "Eric", "Francine", "Giovonni", "Harry", "Ilena", "John"
        };

        /// <summary>
        /// Uncreative names for generating tags
        /// </summary>
        private static List<string> LastNames = new List<string> {
            "Anderson", "Baker", "Bryant", "Coolridge", "Dunker", "Elbert", "Friedrich", "Grommet", "Hayman",
            "Indiana", "Jordan", "Krantz"
        };
        #endregion

        #region Constants
        /// <summary>
        /// Maximum recursion depth when deleting tags
        /// </summary>
        private const int maxDepth = 1;
        #endregion

        #region Variables        
        /// <summary>
        /// Should the current bulk tag operation be cancelled?
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Synchronizing variable used to stop threads from accessing the same functions simultaneously
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Tags without parents
        /// </summary>
        private readonly ObservableCollection<Tag> rootTags = new ObservableCollection<Tag>();

        /// <summary>
        /// The tag suggestion list
        /// </summary>
        private readonly Dictionary<Tag, string> tagSuggestionList = new Dictionary<Tag, string>();

        /// <summary>
        /// Keeps a counter of tags created during this session, for naming
        /// </summary>
        private int tagCreatedCount = 1;

        /// <summary>
        /// Used to generate tag names.  Initialize with Now.Second so that if this code is used twice quickly we get different results
        /// </summary>
        private readonly Random random = new Random(DateTime.Now.Second);
        #endregion
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TagService"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public TagService(Context context)
            : base(context) {
            if (Settings.PinnedFolders == null) {
                Settings.PinnedFolders = new StringCollection();
            }
            // On the first run the schema is created later, by ResetDatabase.
            if (!Settings.FirstRun) {
                this.ReReadRootTags();
            }
            this.Initialized = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the tags without a parent
        /// </summary>
        /// <value>A list of root tags</value>
        public ObservableCollection<Tag> RootTags {
            get { return this.rootTags; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads from root tags.
        /// </summary>
        public void ReReadRootTags() {
            
            this.rootTags.Clear();
            Gateway.RequestListFillAsync(rootTags, "FetchRootTags", System.Threading.CancellationToken.None);
        }
        
        /// <summary>
        /// Deletes the specified tag.
        /// </summary>
        /// <param name="tag">The tag to delete.</param>
        /// <param name="alsoChilds">if set to <c>true</c> also delete the childs of the tag.</param>
        public void DeleteTag(Tag tag, bool alsoChilds = false) {

            // The confirmation text differs by whether the whole subtree goes, so the user sees
            // the scope before agreeing.
            string message = alsoChilds ? "Are you sure you want to delete the tag «{0}» and all tags it contains?" : "Are you sure you want to delete the tag «{0}»?";
            message = string.Format(message, tag.Name);

            // Cancelling the prompt returns before anything is detached, so a refused delete
            // leaves the tree unchanged.
            if (Context.Settings.AskForTagOperationConfirmation && !ServiceLocator.GetUIService().AskForConfirmation(message)) {
                return;
            }
            
            try {
                // Kept aside because ChangeParent below sets tag.Parent to null, and the children
                // may later need to be handed to this original parent.
                var oldParent = tag.Parent;
                // Detaching first takes the tag out of its parent's Childs or out of RootTags, so
                // it never stays visible in the tree while its children are processed.
                this.ChangeParent(tag, null, true);
                if (alsoChilds) {
                    var tagsToDelete = new List<Tag>();

                    {
                    // The counter is shared across the whole walk, so it limits the total number
                    // of tags visited, not the nesting depth; with maxDepth at 1 the limit is 1000
                    // visits.
                    int maxRecursion = 0;
                    Action<Tag> recurse = null;
                    recurse = (childTag) => {
                        maxRecursion++;
                        // Past the limit the walk stops; the check after it cancels the delete.
                        if (maxRecursion > maxDepth * 1000) {
                            return;
                        }
                        // Parents are added before their own children, so the list runs from the
                        // top of the subtree downward.
                        tagsToDelete.Add(childTag);
                        foreach(Tag grandChild in childTag.Childs) {
                            recurse(grandChild);
                        }
                    };

                    foreach (Tag child in tag.Childs) {
                        recurse(child);
                    }

                    // Cancelling puts the detached tag back where it was, so nothing is deleted.
                    if (maxRecursion > maxDepth * 1000) {
                        ServiceLocator.GetUIService().ShowErrorBox("It appears you are delete tags in a circle, so this operation will now cancel");
                        this.ChangeParent(tag, oldParent, true);
                        if (oldParent == null) {
                            this.rootTags.Add(tag);
                        }
                        return;
                    }
                    }

                    // First item in list will be the earliest created, so delete in reverse order
                    for (int i = tagsToDelete.Count - 1; i >= 0; i--) {
                        var child = tagsToDelete[i];
                        child.Delete();
                    }
                } else {
                    // Without alsoChilds the children survive and are moved up one level to where
                    // the deleted tag used to sit.
                    if (tag.Childs.Count > 0) {
                        if (oldParent == null) {
                            // The deleted tag was a root tag, so its children become root tags;
                            // the loop walks a copy because ChangeParent removes each from Childs.
                            foreach (var tagAddMe in tag.Childs.ToList()) {
                                this.ChangeParent(tagAddMe, null, false);
                                this.rootTags.Add(tagAddMe);
                            }
                        } else {
                            // Walks backwards because ChangeParent removes each child from
                            // tag.Childs, which would skip items if walked forwards.
                            for (int i = tag.Childs.Count - 1; i >= 0; i--) {
                                this.ChangeParent(tag.Childs[i], oldParent, false);
                            }
                        }
                        
                        Gateway.ExecuteScalarCommand("UpdateParentOfChildTags", oldParent, tag);
                    }
                }
                
                // Takes the tag out of the current selection so nothing keeps showing or using a
                // deleted tag.
                if (this.Context.CurrentTags.Contains(tag)) {
                    this.Context.CurrentTags.Remove(tag);
                }
                
                tag.Delete();
                Workspace.ShowStatusMessage("Deleted tag «{0}»", tag);
            } catch (Exception ex) {
                ServiceLocator.GetUIService().ShowErrorBox("An error occured while deleting the selected tag", ex);
            }
        }
        
        /// <summary>
        /// Creates a new tag in the library optionally as a child of another tag
        /// </summary>
        /// <param name="name">The name of the tag to create.</param>
        /// <param name="color">The tag color.</param>
        /// <param name="alsoSaveToDatabase">if set to <c>true</c> also save to database immediately, false will delay for performance of adding multiple tags.</param>
        /// <param name="parent">The parent of the tag, or null if this tag will be at the top level</param>
        /// <returns></returns>
        public Tag CreateTag(string name, Color color, bool alsoSaveToDatabase=false, Tag parent=null) {
            
            // ----------------------------------------
            // SANITY CHECK
            if (License.IsExpressEdition && parent != null && parent.Depth > 1) {
                throw new AppLicenseViolationException("You cannot add another level of tags in the express edition. You will be able to add unlimited levels of tags as part of the full version.");
            }

            var tag = new Tag(name);
            tag.Color = color;
            // Parent is set and the tag is added to exactly one list, the parent's Childs or
            // RootTags, which keeps the tree and the root list consistent.
            tag.Parent = parent;
            
            // If we have a parent add me to the parent, otherwise add me to the root tags
            // and the library.
            if (parent != null) {
                parent.Childs.Add(tag);
            } else {
                this.rootTags.Add(tag);
            }
            
            // When false, the tag exists only in memory and the caller must save it, for example
            // in a batch.
            if (alsoSaveToDatabase) {
                tag.Save();
            }
            
            this.tagCreatedCount++;
            return tag;
        }

        /// <summary>
        /// Pins the folder.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        /// <returns></returns>
        public void PinFolder(string folder) {
            // Duplicates and empty paths are ignored silently, so pinning the same folder twice
            // keeps one entry.
            if (this.Settings.PinnedFolders.Contains(folder) || string.IsNullOrEmpty(folder)) {
                return;
            }

            // Count above 9 means ten folders are already pinned: the tenth pin is allowed, the
            // eleventh throws.
            if (License.IsExpressEdition && Settings.PinnedFolders.Count > 9) {
                throw new AppLicenseViolationException("You can only pin 10 folders in the basic edition of the software.  You will be able to pin an unlimited number of folders in the full version.");
            }

            this.Settings.PinnedFolders.Add(folder);
        }

        /// <summary>
        /// Unpins the specified folder.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        public void UnPinfolder(string folder) {
            // Unpinning a folder that is not pinned is a no-op rather than an error.
            if (!this.Settings.PinnedFolders.Contains(folder)) {
                return;
            }

            this.Settings.PinnedFolders.Remove(folder);
        }

        /// <summary>
        /// Gets the full path to each tag so it can be quickly looked up without traversing the tree
        /// </summary>
        /// <param name="rebuildList">if set to <c>true</c> [rebuild list].</param>
        /// <returns></returns>
        public Dictionary<Tag, string> GetTagSuggestionList(bool rebuildList = false) {

            // Entries are added or overwritten by tag but never removed, so the dictionary keeps
            // its contents between calls.
            foreach (var tag in Gateway.RequestList<Tag>("TagList")) {
                // Lineage is stored so that a lookup by tag needs no walk up the parent chain.
                tagSuggestionList[tag] = tag.Lineage;
            }

            return tagSuggestionList;
        }

        /// <summary>
        /// Toggles the pinned state of the specified fodler.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>True if the folder is now pinned, false if false</returns>
        public bool TogglePinnedFolder(string folder) {
            // The return value is the state after the toggle, so callers can update a pin button
            // from it directly.
            if (IsFolderPinned(folder)) {
                UnPinfolder(folder);
                return false;
            } else {
                PinFolder(folder);
                return true;
            }
        }

        /// <summary>
        /// Gets the index of the pinned folder.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        /// <returns></returns>
        public int GetPinnedFolderIndex(string folder) {
            // The index follows the order in which folders were pinned; both branches throw
            // instead of returning a sentinel such as -1.
            if (IsFolderPinned(folder)) {
                int i = 0;
                // The comparison is an exact string match, so the same folder written with
                // different case or a trailing slash counts as a different folder.
                foreach (var file in this.Settings.PinnedFolders) {
                    if (file == folder) {
                        return i;
                    }

                    i++;
                }

                throw new AppException("Could not find the pinned folder " + folder + " even after IsFolderPinned returned true");
            } else {
                throw new AppException("This folder is not in the pinned folders list, cannot return its index!  - " + folder);
            }
        }

        /// <summary>
        /// Gets the pinned folders as folder instances
        /// </summary>
        /// <returns></returns>
        public List<Folder> GetPinnedFolders() {

            var result = new List<Folder>();

            foreach (var item in this.Settings.PinnedFolders) {
                // A new Folder is built for each path on every call, so the list reflects the
                // settings at the moment of the call.
                result.Add(new Folder(item));
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified folder is pinned.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        /// <returns>
        ///   <c>true</c> if the specified folder is pinned; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFolderPinned(string folder) {
            
            // Uses the same exact string comparison as GetPinnedFolderIndex, so the two always
            // agree on whether a folder is pinned.
            foreach (string pinnedFolder in this.Settings.PinnedFolders) {
                if (pinnedFolder == folder) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resets the tag database.
        /// </summary>
        /// <param name="alsoRecreate">if set to <c>true</c> will not just delete all tags, but create the default set of tags immediately.</param>
        public void ResetDatabase(bool alsoRecreate = true) {
            if (alsoRecreate) {
                // The script path is relative and resolves against the process's current working
                // directory.
                string resetSql = File.ReadAllText(@"Data\Schemas\ResetDatabase.sql");
                Gateway.ExecuteScript(resetSql, true);

                // Populate the tags with colors
                var tags = Gateway.RequestList<Tag>("TagList");
                foreach (var tag in tags) {
                    // Tags created by the reset script get random colours, then all of them are
                    // written back in one blocking batch, so the method returns with the colours
                    // stored.
                    tag.Color = SharedMethods.GetRandomColor();
                }
                Gateway.ExecuteBatchSave(tags, Solvorix.Core.Entity.SaveOptions.BlockingCall);
            } else {
                string resetSql = File.ReadAllText(@"Data\Schemas\PurgeData.sql"); 
                Gateway.ExecuteScript(resetSql, true);
            }
            this.ReReadRootTags();
        }
        #endregion
        #region Internal Utility
        /// <summary>
        /// Makes the tag, which is currently a child of another tag, into a root tag
        /// </summary>
        /// <param name="tag">The tag to make root.</param>
        internal void MakeRoot(Tag tag, bool alsoSave) {
            // A tag that is already root is left as it is, so repeated calls are harmless.
            if (tag.Parent == null) {
                return;
            }
            
            // Removed from the old parent's Childs before Parent is cleared, because the old
            // parent is reached only through Parent.
            tag.Parent.Childs.Remove(tag);
            tag.Parent = null;
            RootTags.Add(tag);
            if (alsoSave) {
                tag.Save();
            }
        }

        /// <summary>
        /// Moves a tag up to it's grandparent non destructively - this means it will move up from child to parent,
        /// but the other childs of tag's original parent will remain.
        /// 
        /// Can't use this to produce a root tag, you have to use MakeRoot for that.
        /// </summary>
        /// <param name="tag">The tag.</param>
        internal void MoveTagUpOneLevel(Tag tag, bool alsoSave) {
            // Needs a grandparent, so this never turns a tag into a root tag; a tag with no
            // grandparent is left untouched.
            if (tag.Parent == null || tag.Parent.Parent == null) {
                return;
            }

            var toMoveTo = tag.Parent;
            // The move always saves, whatever alsoSave says.
            ServiceLocator.GetTagService().ChangeParent(tag, toMoveTo.Parent, true);
        }

        /// <summary>
        /// Updates the parent of a tag
        /// </summary>
        /// <param name="sourceTag">The source tag.</param>
        /// <param name="newParentTag">The new parent tag.</param>
        /// <param name="alsoSave">if set to <c>true</c> also save the source tag.</param>
        internal bool ChangeParent(Tag sourceTag, Tag newParent, bool alsoSave = false) {
            // Same edition rule as CreateTag: express only allows a new parent with Depth 0 or 1,
            // and the check runs before the tag is detached, so a refused move changes nothing.
            if (License.IsExpressEdition && newParent != null && newParent.Depth > 1) {
                throw new AppLicenseViolationException("You cannot add another level of tags in the express edition. You will be able to add unlimited levels of tags as part of the full version.");
            }

            // The tag is taken out of whichever list holds it, RootTags or the parent's Childs,
            // before it is attached elsewhere, so it is never in two lists at once.
            if (sourceTag.Parent == null) {
                this.rootTags.Remove(sourceTag);
            } else {
                sourceTag.Parent.Childs.Remove(sourceTag);
            }
                    
            sourceTag.Parent = newParent;
            // A null newParent leaves the tag detached from both RootTags and any Childs list;
            // adding it to RootTags is left to the caller.
            if (newParent != null) {
                newParent.Childs.Add(sourceTag);
            }

            if (alsoSave) {
                sourceTag.Save();
            }
            
            return true;
        }
        #endregion
        
        #region Random Names and Colors
        /// <summary>
        /// Generates an (uncreative) random name
        /// </summary>
        /// <returns></returns>
        internal string GetRandomName() {
            /// This doesn't need to be secure or anything, so this is ok
            /// because it allows us to produce semi-identical numbers

            try{
                var now = DateTime.Now;
                // Seeded from the current second, so calls within the same second produce the same
                // name.
                var random = new Random(now.Second);
                int first = random.Next(0, FirstNames.Count-1);
                int middle = random.Next(0, MiddleName.Count-1);
                int last = random.Next(0, LastNames.Count-1);

                var tuple = new Tuple<int,int,int>(first, middle, last);
                // Names are joined with no separator, giving one word such as first, middle and
                // last name run together.
                return string.Format("{0}{1}{2}", FirstNames[tuple.Item1], MiddleName[tuple.Item2], LastNames[tuple.Item3]);
            } catch {
                // Any failure yields a fixed name instead of an exception, so creating a tag never
                // fails here.
                return "Error";
            }

        }

        /// <summary>
        /// Generates a random color
        /// </summary>
        /// <returns></returns>
        public Color GetRandomColor() {
            return this.GetRandomColor(Colors.Gray);
        }

        /// <summary>
        /// Generates a random color by averaging with the specified mix color
        /// </summary>
        /// <param name="mix">The mix.</param>
        /// <returns></returns>
        public Color GetRandomColor(System.Windows.Media.Color mix) {
            
            var random = new Random();
            // Next(256) returns 0 to 255, so each channel covers the full byte range before
            // mixing.
            int r = random.Next(256);
            int g = random.Next(256);
            int b = random.Next(256);
            // Averaging pulls each channel halfway toward the mix colour. With Gray (128) a
            // channel ranges from (0+128)/2 = 64 to (255+128)/2 = 191, which keeps tag colours
            // away from pure black and white. For example, 200 mixed with 128 gives 164.
            r = (r + mix.R) / 2;
            g = (g + mix.G) / 2;
            b = (b + mix.B) / 2;

            // The largest sum is 255+255 = 510, and half of that is 255, so the byte casts never
            // overflow.
            return Color.FromRgb((byte)r, (byte)g, (byte)b);
        }
        #endregion
        #region Annotations
        /// <summary>
        /// Gets the annotations.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public ObservableCollection<Annotation> GetAnnotations(MediaFile file) {
            
            // A file with no shadow record has no stored annotations; null is returned in that
            // case, not an empty list.
            if (file.Shadow == null) {
                return null;
            }

            return Gateway.RequestList<Annotation>("GetAnnotationsForFile", new object[] { file.Shadow });
        }

        /// <summary>
        /// Adds the annotation point.
        /// </summary>
        /// <param name="file">The mediafile.</param>
        /// <param name="position">The position in samples.</param>
        /// <returns></returns>
        public Annotation AddAnnotationPoint(MediaFile file, int position) {
            var annotation = new Annotation();
            annotation.Position = position;
            annotation.UserName = Environment.UserName;
            annotation.Timestamp = DateTime.Now;
            annotation.FileSystemItem = file.Shadow;
            // This only adds the annotation to the shadow's collection; nothing here saves it.
            file.Shadow.Annotations.Add(annotation);
            return annotation;
        }

        /// <summary>
        /// Adds the tag to a file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="tag">The tag to add, the tag with the GUID specified.</param>
        public void AddTagToFile(FileSystemItem file, Tag tag) {
            // The Contains check keeps tags unique on a file and skips the background save when
            // nothing changed.
            if (!file.Shadow.Tags.Contains(tag)) {
                file.Shadow.Tags.Add(tag);
                file.Shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
            }
        }
        
        /// <summary>
        /// Adds the tag to file.
        /// </summary>
        /// <param name="shadow">The shadow.</param>
        /// <param name="tag">The tag.</param>
        public void AddTagToFile(FileSystemItemShadow shadow, Tag tag) {
            if (!shadow.Tags.Contains(tag)) {
                shadow.Tags.Add(tag);
                shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
            }
        }

        /// <summary>
        /// Removes any tag from file.
        /// </summary>
        /// <param name="shadow">The file.</param>
        public void RemoveAnyTagFromFile(FileSystemItemShadow shadow) {
            shadow.Tags.Clear();
            shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
        }

        /// <summary>
        /// Removes any tag from file.
        /// </summary>
        /// <param name="file">The file.</param>
        public void RemoveAnyTagFromFile(FileSystemItem file) {
            // Folders are skipped; clearing tags over a folder tree goes through
            // RemoveAnyTagFromFolder.
            if (file is Folder) {
                return;
            }

            file.Shadow.Tags.Clear();
            file.Shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
        }

        /// <summary>
        /// Removes the tag from a file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="tag">The tag.</param>
        public void RemoveTagFromFile(FileSystemItem file, Tag tag) {
            // Folders are skipped, as in RemoveAnyTagFromFile; a save only happens when the tag
            // was actually present.
            if (file is Folder) {
                return;
            }

            if (file.Shadow.Tags.Contains(tag)) {
                file.Shadow.Tags.Remove(tag);
                file.Shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
            }
        }
        
        /// <summary>
        /// Removes the tag from a file.
        /// </summary>
        /// <param name="shadow">The shadow.</param>
        /// <param name="tag">The tag.</param>
        public void RemoveTagFromFile(FileSystemItemShadow shadow, Tag tag) {
            if (shadow.Tags.Contains(tag)) {
                shadow.Tags.Remove(tag);
                shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
            }
        }

        /// <summary>
        /// Exports the annotations.
        /// </summary>
        /// <param name="mediaFile">The media file.</param>
        /// <param name="filename">The filename.</param>
        internal void ExportAnnotations(MediaFile mediaFile, string filename) {
            File.AppendAllText(filename, string.Format("Annotations for file: {0}", mediaFile.Name));
            File.AppendAllText(filename, string.Format("Path: {0}", mediaFile.Path));

            foreach (var annotation in mediaFile.Shadow.Annotations) {
                var sb = new StringBuilder();
                // Position is in samples, so dividing by SamplesPerMillisecond gives milliseconds.
                // For example, 441000 samples at 44.1 samples per millisecond is 10000 ms, or
                // 0:10.0.
                TimeSpan ts = TimeSpan.FromMilliseconds(annotation.Position / mediaFile.SamplesPerMillisecond);
                sb.AppendFormat("{0}:{1}.{2} ({3})\r", (int)ts.TotalMinutes, ts.Seconds, ts.Milliseconds, annotation.Identity);
                sb.AppendFormat("    Note by {1} at {0}: {2}\r\r", annotation.Timestamp, annotation.UserName, annotation.Text);
                File.AppendAllText(filename, sb.ToString());
            }

            File.AppendAllText(filename, "Thank you from Breezer Soft - http://revelup.com/audio");

            // Open the newly generated document
            Process.Start(filename); 
        }
        #endregion
        #region Updating Tags In Bulk

        /// <summary>
        /// Cancels the task.
        /// </summary>
        private void CancelTask() {
            this.cancel = true;
        }
        /// <summary>
        /// Adds the tag to files.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="enumerable">The enumerable.</param>
        public void AddTagToFiles(Tag tag, IEnumerable<FileSystemItem> enumerable) {
            // CancelTask is handed to the working status as its cancel action; the loop checks the
            // flag once per item, so a cancel takes effect between files.
            Workspace.EnterWorkingStatus(this.CancelTask);
            Workspace.UpdateWorkingStatusMessage("Adding Tags Now...");
            int count = 0;

            try {
                foreach (var item in enumerable) {
                    if (this.cancel) {
                        break;
                    }

                    var shadow = item.Shadow;

                    // Items with no shadow record are skipped and not counted, so they get no tag.
                    if (item.Shadow == null) {
                        continue;
                    }

                    Workspace.UpdateWorkingStatusMessage("Adding tag {0} to {1}, done with {2} files", tag.Name, SharedMethods.TruncatePath(item.FullName, 80), count);
                    ServiceLocator.GetTagService().AddTagToFile(shadow, tag);
                    count++;
                }
            } catch (Exception ex) {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, "An error occured doing the tag addition operation");
            } finally {
                Workspace.ExitWorkingStatus();
                // The cancel flag is cleared in finally, so a cancel never carries over into the
                // next bulk operation, even after an error.
                this.cancel = false;
            }
        }

        /// <summary>
        /// Adds the tag to folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="includeSubfolders">if set to <c>true</c> [include subfolders].</param>
        internal void AddTagToFolder(string path, Tag tag, bool includeSubfolders) {
            Workspace.EnterWorkingStatus(this.CancelTask);
            Workspace.UpdateWorkingStatusMessage("Adding Tags Now...");
            int count = 0;

            try {
                var files = new List<FileSystemItemShadow>();
                var fileCount = 0;

				foreach (var file in ServiceLocator.GetSearchService().EnumerateMediaFiles(path, includeSubfolders, true)) {
                    if (this.cancel) {
                        break;
                    }

                    // GetOrCreate makes a record for files that were never stored before, so every
                    // enumerated media file can be tagged.
                    var shadow = ServiceLocator.GetDatabase().GetOrCreateFileShadow(Path.GetDirectoryName(file), Path.GetFileName(file));
                    Workspace.UpdateWorkingStatusMessage("Adding tag {0} to {1}, done with {2} files", tag.Name, SharedMethods.TruncatePath(file, 80), count);
                    ServiceLocator.GetTagService().AddTagToFile(shadow, tag);
                    files.Add(shadow);
                    fileCount++;
                    
                    // The batch is flushed once it holds more than 250 shadows, that is every 251
                    // files, which bounds how many unsaved shadows build up in memory.
                    if (fileCount > 250) {
                    Workspace.UpdateWorkingStatusMessage("Saving to database, please wait...");
                        Gateway.ExecuteBatchSave(files, Solvorix.Core.Entity.SaveOptions.BackgroundThread);
                        files.Clear();
                        fileCount = 0;
                    }

                    count++;
                }

                // Save any from the end of the loop
                if (files.Count > 0) {
                    Workspace.UpdateWorkingStatusMessage("Saving to database, please wait...");
                    Gateway.ExecuteBatchSave(files, Solvorix.Core.Entity.SaveOptions.BlockingCall);
                }
            } catch (Exception ex) {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, "An error occured doing the tag addition operation");
            } finally {
                Workspace.ExitWorkingStatus();
                this.cancel = false;
            }
        }

        /// <summary>
        /// Removes the tag from folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="includeSubfolders">if set to <c>true</c> [include subfolders].</param>
        internal void RemoveTagFromFolder(string path, Tag tag, bool includeSubfolders) {
            Workspace.EnterWorkingStatus(this.CancelTask);
            Workspace.UpdateWorkingStatusMessage("Adding Tags Now...");
            int count = 0;

            try {
				foreach (var file in ServiceLocator.GetSearchService().EnumerateMediaFiles(path, includeSubfolders, true)) {
                    if (this.cancel) {
                        break;
                    }

                    // A record is created even for files that never had tags.
                    var shadow = ServiceLocator.GetDatabase().GetOrCreateFileShadow(Path.GetDirectoryName(file), Path.GetFileName(file));

                    Workspace.UpdateWorkingStatusMessage("Removing tag {0} from {1}, done with {2} files", tag.Name, SharedMethods.TruncatePath(file, 45), count);
                    ServiceLocator.GetTagService().RemoveTagFromFile(shadow, tag);
                    shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
                    count++;
                }
            } catch (Exception ex) {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, "An error occured doing the tag id removal operation");
            } finally {
                Workspace.ExitWorkingStatus();
                this.cancel = false;
            }
        }

        /// <summary>
        /// Removes the any tag from folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="includeSubfolders">if set to <c>true</c> [include subfolders].</param>
        internal void RemoveAnyTagFromFolder(string path, bool includeSubfolders) {
            Workspace.EnterWorkingStatus(this.CancelTask);
            Workspace.UpdateWorkingStatusMessage("Adding Tags Now...");

            int count = 0;

            try {
				foreach (var file in ServiceLocator.GetSearchService().EnumerateMediaFiles(path, includeSubfolders, true)) {
                    if (this.cancel) {
                        break;
                    }

                    var shadow = ServiceLocator.GetDatabase().GetOrCreateFileShadow(Path.GetDirectoryName(file), Path.GetFileName(file));

                    Workspace.UpdateWorkingStatusMessage("Removing any tag from {0}, done with {1} files", SharedMethods.TruncatePath(file, 45), count);
                    // Clears every tag from each file in the tree, not one particular tag.
                    ServiceLocator.GetTagService().RemoveAnyTagFromFile(shadow);
                    shadow.Save(Solvorix.Core.Entity.SaveOptions.BackgroundThread);
                    count++;
                }
            } catch (Exception ex) {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, "An error occured doing the tag id removal operation");
            } finally {
                Workspace.ExitWorkingStatus();
                this.cancel = false;
            }
        }
        #endregion
        #region Tag Widgets

        /// <summary>
        /// Shows the tag properties.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void ShowTagProperties(Tag tag) {
            var widget = ServiceLocator.GetUIService().GetWidgetInstance<TagEditorWindow>();
            widget.SelectedTag = tag;
            widget.ShowDialog();
        }

        /// <summary>
        /// Adds a tag without prompting the user to name it.
        /// </summary>
        public void AddTagToLibrary(Tag parent = null) {
            try {
                // The tag gets a generated name and colour and is not saved here; the user renames
                // or edits it in the editor window that follows.
                var tag = this.CreateTag(this.GetRandomName(), this.GetRandomColor(), false, parent);
                var widget = new TagEditorWindow(Context.Player);
                widget.SelectedTag = tag;
                widget.ShowDialog();
            } catch (Exception ex) {
                ServiceLocator.GetUIService().ShowErrorBox("Unable to show widget", ex);
            }
        }
        #endregion

        /// <summary>
        /// Adds the tag to item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="tag">The tag.</param>
        public void AddTagToItem(FileSystemItem item, Tag tag) {
            // Media files are tagged directly and folders are tagged with all their subfolders;
            // any other item type is ignored.
            if (item is MediaFile) {
                this.AddTagToFile(item, tag);
            } else if (item is Folder) {
                this.AddTagToFolder(item.FullName, tag, true);
            }
        }

    }

}
