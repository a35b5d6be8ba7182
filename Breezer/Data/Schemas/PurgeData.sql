-- Breezer database: empties the library (files, tags, annotations, folders, hashes) and keeps
-- the tables, the procedures and the schema version. Run by TagService.ResetDatabase(false).
DELETE FROM TagsForFile
GO
DELETE FROM Annotations
GO
DELETE FROM FileSystemItems
GO
DELETE FROM Tags
GO
DELETE FROM Folders
GO
DELETE FROM tblHashCacheEntry
GO
