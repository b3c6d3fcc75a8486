/*
 * Reads and writes save games as zip archives and option files as plain text lines. A save holds
 * up to three data entries: SmallSave (text lines), Tilez (one explored flag per map tile) and
 * SaveGame (text lines). The file variant also adds a Lock entry that holds SHA-512 checksums of
 * SmallSave and SaveGame and carries the save version in its comment. Save picks a path (autosave
 * rotation, quicksave or a named save) and hands the contents to WriteZip. LoadSave reads the
 * entries back, checks the checksums when reading from a file and stores the tile flags in
 * SaveLoadManager.Me.exploredTiles, while Load turns any text stream into a list of lines and
 * closes it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Ionic.Zip;
using System.Text;

public class SaveLoadEngine
{
    public SaveLoadEngine()
    {
    }

    /// <summary>
    /// Writes each string as one line to savePath/saveName, replacing any existing file.
    /// </summary>
    public void SaveOptionsFile(string savePath, string saveName, List<string> saveContents)
    {
        StreamWriter file = new StreamWriter(savePath + "/" + saveName);

        foreach (string line in saveContents)
        {
            file.WriteLine(line);
        }
        file.Close();
    }

    /// <summary>
    /// Writes the archive into the given MemoryStream; no Lock entry or checksum is produced and no
    /// file is touched.
    /// </summary>
    public void Save(MemoryStream stream, List<string> saveContents, List<string> smallSaveContents, bool saveSmall, bool saveBig)
    { 
        this.WriteZip(stream, saveContents, smallSaveContents, saveSmall, saveBig);
    }

    /// <summary>
    /// Creates the save folder and its Autosave subfolder first. Autosave wins over quicksave when
    /// both flags are set. The method returns true on every path that finishes, and file errors
    /// come out as exceptions. WriteZip adds the .WoMSaveFile extension, so the paths here are
    /// given without it.
    /// </summary>
    public bool Save(string savePath, string saveName, List<string> saveContents, List<string> smallSaveContents, bool saveSmall, bool saveBig, bool autosave = false, bool quicksave = false)
    {
        this.CheckSaveDirectoriesExist(savePath);

        if (autosave == true)
        {
            // Autosave rotation keeps at most two files: the current autosave becomes OldAutosave
            // and the new one is written as Autosave. For example, with both files present,
            // OldAutosave is deleted, Autosave is renamed to OldAutosave and then a fresh Autosave
            // is written.
            List<FileInfo> saves = new List<FileInfo>(this.LoadSavesInfos(savePath + "/Autosave"));
            FileInfo oldAutoSave = saves.Find(a => a.Name == "OldAutosave.WoMSaveFile");
            FileInfo autoSave = saves.Find(a => a.Name == "Autosave.WoMSaveFile");

            if (oldAutoSave != null)
            {
                if (autoSave != null)
                {
                    // The delete has to come first, because FileInfo.MoveTo throws if the target
                    // file already exists.
                    oldAutoSave.Delete();
                    autoSave.MoveTo(savePath + "/Autosave/OldAutosave.WoMSaveFile");
                    this.WriteZip(savePath + "/Autosave/Autosave", saveContents, smallSaveContents, saveSmall, saveBig);
                }
                else
                {
                    // With no current autosave to rotate, the existing OldAutosave is kept and
                    // only Autosave is written.
                    this.WriteZip(savePath + "/Autosave/Autosave", saveContents, smallSaveContents, saveSmall, saveBig);
                }
            }
            else
            {
                // No old autosave exists yet, so the current one can be moved without a delete.
                if (autoSave != null)
                {
                    autoSave.MoveTo(savePath + "/Autosave/OldAutosave.WoMSaveFile");
                    this.WriteZip(savePath + "/Autosave/Autosave", saveContents, smallSaveContents, saveSmall, saveBig);
                }
                else
                {
                    this.WriteZip(savePath + "/Autosave/Autosave", saveContents, smallSaveContents, saveSmall, saveBig);
                }
            }
        }
        else if (quicksave == true)
        {
            // Quicksaves go to the Autosave folder under the single name QuickSave.
            this.WriteZip(savePath + "/Autosave/QuickSave", saveContents, smallSaveContents, saveSmall, saveBig);
        }
        else
        {
            this.WriteZip(savePath + "/" + saveName, saveContents, smallSaveContents, saveSmall, saveBig);
        }
        
        return true;
    }

    /// <summary>
    /// Builds the archive in mStream through a ZipOutputStream, then copies the finished bytes into
    /// outputStream at its current position. Entries are written in the order SmallSave, Tilez,
    /// SaveGame. For each one the writer is flushed, its memory stream rewound to 0 and copied in
    /// 2048-byte chunks. If neither flag is set, no entry is added but the copy still runs.
    /// </summary>
    private void WriteZip(MemoryStream outputStream, List<string> saveContents, List<string> smallSaveContents, bool saveSmall, bool saveBig)
    {
        byte[] buffer = new byte[2048];
        int size;
        using (MemoryStream mStream = new MemoryStream())
        {
            // PutNextEntry ends the previous entry, so each entry's data must be fully written
            // before the next one starts.
            using (ZipOutputStream stream = new ZipOutputStream(mStream, true))
            {
                using (MemoryStream memSaveStream = new MemoryStream())
                {
                    using (StreamWriter saveStream = new StreamWriter(memSaveStream))
                    {
                        using (MemoryStream totalMemStream = new MemoryStream())
                        {
                            using (StreamWriter totalStream = new StreamWriter(totalMemStream))
                            {
                                using (MemoryStream memoryStream = new MemoryStream())
                                {
                                    using (BinaryWriter writer = new BinaryWriter(memoryStream))
                                    {
                                        // Just here to make sure we don't use the thread pool and don't create a worker thread
                                        stream.ParallelDeflateThreshold = -1;
                                        if (saveSmall == true || saveBig == true)
                                        {
                                            if (saveSmall == true)
                                            {
                                                foreach (string line in smallSaveContents)
                                                {
                                                    totalStream.WriteLine(line);
                                                }
                                                totalStream.Flush();
                                                // Without this rewind after Flush, the read would
                                                // start at the end and copy nothing.
                                                totalMemStream.Position = 0;

                                                stream.PutNextEntry("SmallSave");
                                                while ((size = totalMemStream.Read(buffer, 0, buffer.Length)) > 0)
                                                {
                                                    stream.Write(buffer, 0, size);
                                                }
                                            }

                                            if (saveBig == true)
                                            {
                                                // Flags are written plane by plane, with x outer and
                                                // y inner, one byte per bool as BinaryWriter stores
                                                // it. For example, a 2 by 3 plane yields 6 bytes,
                                                // tile (1,2) sits at offset 1*3+2 = 5, and the next
                                                // plane starts after them.
                                                for (int p = 0; p < WorldUniverse.planes.Count; p++)
                                                {
                                                    for (int x = 0; x < WorldUniverse.planes[p].width; x++)
                                                    {
                                                        for (int y = 0; y < WorldUniverse.planes[p].height; y++)
                                                        {
                                                            writer.Write(WorldUniverse.planes[p].tiles[x, y].isExplored);
                                                        }
                                                    }
                                                }

                                                writer.Flush();
                                                memoryStream.Position = 0;

                                                stream.PutNextEntry("Tilez");
                                                buffer = new byte[2048];
                                                while ((size = memoryStream.Read(buffer, 0, buffer.Length)) > 0)
                                                {
                                                    stream.Write(buffer, 0, size);
                                                }

                                                foreach (string line in saveContents)
                                                {
                                                    saveStream.WriteLine(line);
                                                }
                                                saveStream.Flush();
                                                memSaveStream.Position = 0;

                                                stream.PutNextEntry("SaveGame");
                                                buffer = new byte[2048];
                                                while ((size = memSaveStream.Read(buffer, 0, buffer.Length)) > 0)
                                                {
                                                    stream.Write(buffer, 0, size);
                                                }
                                            }
                                        }

                                        // The zip stream is closed first (mStream stays open), so
                                        // the last entry and the directory are in mStream when it
                                        // is copied.
                                        stream.Close();
                                        mStream.Position = 0;
                                        while ((size = mStream.Read(buffer, 0, buffer.Length)) > 0)
                                        {
                                            outputStream.Write(buffer, 0, size);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a ZipFile in memory and saves it twice. After the first save, SmallSave and SaveGame
    /// are extracted back from the archive and hashed, so the checksums cover the data as read from
    /// it. The second save adds the Lock entry and, in a Windows player build, the output_log.txt
    /// file. CheckZip then tests the result and only logs an error if it fails. Nothing is written
    /// when both flags are false.
    /// </summary>
    private void WriteZip(string fullPath, List<string> saveContents, List<string> smallSaveContents, bool saveSmall, bool saveBig)
    {
        using (ZipFile zip = new ZipFile())
        {
            using (MemoryStream memSaveStream = new MemoryStream())
            {
                using (StreamWriter saveStream = new StreamWriter(memSaveStream))
                {
                    using (MemoryStream totalMemStream = new MemoryStream())
                    {
                        using (StreamWriter totalStream = new StreamWriter(totalMemStream))
                        {
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                using (BinaryWriter writer = new BinaryWriter(memoryStream))
                                {
                                    using (MemoryStream checksumMemoryStreamSmall = new MemoryStream())
                                    {
                                        using (MemoryStream checksumMemoryStreamBig = new MemoryStream())
                                        {
                                            using (MemoryStream lockStream = new MemoryStream())
                                            {
                                                using (StreamWriter checksumWriter = new StreamWriter(lockStream))
                                                {
                                                    // Just here to make sure we don't use the thread pool and don't create a worker thread
                                                    zip.ParallelDeflateThreshold = -1;

                                                    ZipEntry totalEntry = null;
                                                    ZipEntry savesEntry = null;
                                                    if (saveSmall == true || saveBig == true)
                                                    {
                                                        if (saveSmall == true)
                                                        {
                                                            foreach (string line in smallSaveContents)
                                                            {
                                                                totalStream.WriteLine(line);
                                                            }
                                                            totalStream.Flush();
                                                            totalMemStream.Position = 0;

                                                            // AddEntry with a stream reads it when the zip is
                                                            // saved, so every memory stream must stay open until
                                                            // zip.Save; the nested using blocks keep them alive
                                                            // until then.
                                                            savesEntry = zip.AddEntry("SmallSave", totalMemStream);
                                                        }

                                                        if (saveBig == true)
                                                        {
                                                            for (int p = 0; p < WorldUniverse.planes.Count; p++)
                                                            {
                                                                for (int x = 0; x < WorldUniverse.planes[p].width; x++)
                                                                {
                                                                    for (int y = 0; y < WorldUniverse.planes[p].height; y++)
                                                                    {
                                                                        writer.Write(WorldUniverse.planes[p].tiles[x, y].isExplored);
                                                                    }
                                                                }
                                                            }

                                                            writer.Flush();
                                                            memoryStream.Position = 0;

                                                            // Tilez gets no checksum.
                                                            zip.AddEntry("Tilez", memoryStream);

                                                            foreach (string line in saveContents)
                                                            {
                                                                saveStream.WriteLine(line);
                                                            }
                                                            saveStream.Flush();
                                                            memSaveStream.Position = 0;

                                                            totalEntry = zip.AddEntry("SaveGame", memSaveStream);
                                                        }

                                                        zip.Save(fullPath + ".WoMSaveFile");

                                                        // In the Lock entry, line one is the SaveGame
                                                        // checksum and line two the SmallSave checksum. A
                                                        // part that was not saved keeps its initial value
                                                        // here.
                                                        string memShash = string.Empty;
                                                        string totalChash = string.Empty;

                                                        if (saveSmall == true)
                                                        {
                                                            zip["SmallSave"].Extract(checksumMemoryStreamSmall);
                                                            checksumMemoryStreamSmall.Position = 0;
                                                            memShash = GenerateChecksum(checksumMemoryStreamSmall);
                                                        }

                                                        if (saveBig == true)
                                                        {
                                                            zip["SaveGame"].Extract(checksumMemoryStreamBig);
                                                            checksumMemoryStreamBig.Position = 0;
                                                            totalChash = GenerateChecksum(checksumMemoryStreamBig);
                                                        }

                                                        checksumWriter.WriteLine(totalChash);
                                                        checksumWriter.WriteLine(memShash);
                                                        checksumWriter.Flush();
                                                        lockStream.Position = 0;
                                                        ZipEntry lockEntry = zip.AddEntry("Lock", lockStream);
                                                        // ValidateSaves checks this version with
                                                        // SaveLoadManager.CheckVersionCompability.
                                                        lockEntry.Comment = SaveLoadManager.Version;

                                                        // Only a Windows player build adds the log file,
                                                        // stored at the archive root by the empty directory
                                                        // name.
                                                        if (!Application.isEditor)
                                                        {
                                                            if (Application.platform == RuntimePlatform.WindowsPlayer)
                                                                zip.AddFile(Path.Combine(Application.dataPath, "output_log.txt"), string.Empty);
                                                        }

                                                        // This second save rewrites the file with the Lock
                                                        // entry, and the log when present, included.
                                                        zip.Save(fullPath + ".WoMSaveFile");
                                                        if (!ZipFile.CheckZip(fullPath + ".WoMSaveFile"))
                                                        {
                                                            Debug.LogError("Failed to create working save file. Please report this and attach this save file: " + fullPath + ".WoMSaveFile");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists every .WoMSaveFile under savesPath, subfolders included. It throws if the folder does
    /// not exist, which is why Save creates the folders first.
    /// </summary>
    public FileInfo[] LoadSavesInfos(string savesPath)
    {
        DirectoryInfo dirInfo = new DirectoryInfo(savesPath);
        return dirInfo.GetFiles("*.WoMSaveFile", SearchOption.AllDirectories);
    }

    /// <summary>
    /// Load already closes the reader, so the later Close has no effect.
    /// </summary>
    public void LoadOptions(FileInfo optionsFile, out List<string> contents)
    {
        contents = null;
        StreamReader fileRead = new StreamReader(optionsFile.FullName);
        contents = this.Load(fileRead, false);
        fileRead.Close();
    }

    /// <summary>
    /// Reads entries in archive order with a forward-only ZipInputStream. SmallSave is always
    /// copied, while SaveGame and Tilez are copied only for a full load. Entries with other names,
    /// Lock included, are passed over, and no checksum is checked. The tile stream is created
    /// outside the using blocks because it is handed to SaveLoadManager.Me.exploredTiles and must
    /// stay open.
    /// </summary>
    public void LoadSave(Stream stream, out List<string> bigContents, out List<string> smallContents, bool loadSmallWithoutActions)
    {
        bigContents = null;
        smallContents = null;
        MemoryStream memoryStreamTiles = new MemoryStream();
        using (ZipInputStream zipStream = new ZipInputStream(stream))
        {
            using (MemoryStream memoryStreamSmall = new MemoryStream())
            {
                using (StreamReader smallReader = new StreamReader(memoryStreamSmall))
                {
                    using (MemoryStream memoryStreamBig = new MemoryStream())
                    {
                        using (StreamReader bigReader = new StreamReader(memoryStreamBig))
                        {
                            byte[] buffer;
                            buffer = new byte[2048];
                            int size;
                            ZipEntry entry;
                            while ((entry = zipStream.GetNextEntry()) != null)
                            {
                                if (entry.FileName == "SmallSave")
                                {
                                    while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        memoryStreamSmall.Write(buffer, 0, size);
                                    }
                                }

                                if (entry.FileName == "SaveGame" && !loadSmallWithoutActions)
                                {
                                    while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        memoryStreamBig.Write(buffer, 0, size);
                                    }
                                }
                                if (entry.FileName == "Tilez" && !loadSmallWithoutActions)
                                {
                                    while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        memoryStreamTiles.Write(buffer, 0, size);
                                    }
                                }
                            }
                            memoryStreamSmall.Position = 0;
                            // If the archive has no SmallSave entry, smallContents becomes an
                            // empty list rather than null.
                            smallContents = this.Load(smallReader);
                            memoryStreamBig.Position = 0;
                            // As the file's load does: a skipped big save gives the marker list, a
                            // missing one clears loadBigInfo.
                            if (!loadSmallWithoutActions && memoryStreamBig.Length == 0)
                                SaveLoadManager.Me.loadBigInfo = false;
                            bigContents = loadSmallWithoutActions ? new List<string>() { "Abrakadabra" } : this.Load(bigReader);

                            // For a small-only load the tile stream is empty but is still
                            // assigned.
                            memoryStreamTiles.Position = 0;
                            SaveLoadManager.Me.exploredTiles = memoryStreamTiles;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the Lock entry, checks the checksums and loads the parts. A checksum mismatch only
    /// logs and sets SaveLoadManager.Me.checksumMismatched, and loading goes on. A missing
    /// SmallSave clears loadSmallInfo and leaves smallContents null. A missing SaveGame clears
    /// loadBigInfo and leaves bigContents null.
    /// </summary>
    public void LoadSave(FileInfo saveInfo, out List<string> bigContents, out List<string> smallContents, bool loadSmallWithoutActions)
    {
        bigContents = null;
        smallContents = null;
        using (ZipFile zipFile = ZipFile.Read(saveInfo.FullName))
        {
            MemoryStream memoryStreamLock = new MemoryStream();
            // A Lock entry is needed here; ValidateSaves removes files without one from a save
            // list.
            zipFile["Lock"].Extract(memoryStreamLock);
            memoryStreamLock.Position = 0;
            StreamReader checksumReader = new StreamReader(memoryStreamLock);
            memoryStreamLock.Position = 0;
            // Line one holds the SaveGame checksum and line two the SmallSave one, in the order
            // WriteZip writes them.
            string checksumBig = checksumReader.ReadLine();
            bool isLock = false;
            string checksumSmall = string.Empty;
            string tmp;

            if ((tmp = checksumReader.ReadLine()) != null)
            {
                isLock = true;
                checksumSmall = tmp;
            }

            MemoryStream memoryStreamSmall = new MemoryStream();

            // isLock is settled here by the presence of SmallSave alone, replacing the value set
            // from the Lock's second line.
            if (zipFile["SmallSave"] != null)
                isLock = true;
            else
            {
                isLock = false;
                SaveLoadManager.Me.loadSmallInfo = false;
            }

            if (isLock)
            {
                zipFile["SmallSave"].Extract(memoryStreamSmall);
                memoryStreamSmall.Position = 0;
                string checksum = this.GenerateChecksum(memoryStreamSmall);

                // Checksums are compared as the decimal strings that GenerateChecksum builds.
                if (!checksum.Equals(checksumSmall))
                {
                    Debug.Log("Checksum mismatch - achievements disabled!");
                    SaveLoadManager.Me.checksumMismatched = true;
                }

                memoryStreamSmall.Position = 0;
                StreamReader smallReader = new StreamReader(memoryStreamSmall);
                smallContents = this.Load(smallReader);
            }

            if (loadSmallWithoutActions == false)
            {
                if (zipFile["SaveGame"] != null)
                {
                    MemoryStream memoryStreamBig = new MemoryStream();
                    zipFile["SaveGame"].Extract(memoryStreamBig);
                    memoryStreamBig.Position = 0;
                    string checksum = this.GenerateChecksum(memoryStreamBig);

                    if (!checksum.Equals(checksumBig))
                    {
                        Debug.Log("Checksum mismatch - achievements disabled!");
                        SaveLoadManager.Me.checksumMismatched = true;
                    }

                    memoryStreamBig.Position = 0;
                    StreamReader bigReader = new StreamReader(memoryStreamBig);

                    MemoryStream memoryStreamTiles = new MemoryStream();
                    // Tilez is read only together with SaveGame, and only then replaces
                    // exploredTiles.
                    zipFile["Tilez"].Extract(memoryStreamTiles);
                    memoryStreamTiles.Position = 0;
                    SaveLoadManager.Me.exploredTiles = null;
                    SaveLoadManager.Me.exploredTiles = memoryStreamTiles;

                    bigContents = this.Load(bigReader);
                }
                else
                {
                    SaveLoadManager.Me.loadBigInfo = false;
                }
            }
            else
            {
                // For a small-only load, SaveGame and Tilez are not read.
                bigContents = new List<string>() { "Abrakadabra" };
            }
        }
    }

    /// <summary>
    /// Removes from the given list every save whose Lock entry is missing, has no comment, or
    /// carries a version that SaveLoadManager.CheckVersionCompability rejects. Removal waits until
    /// after the loop, since changing a List&lt;T&gt; during foreach throws
    /// InvalidOperationException.
    /// </summary>
    public void ValidateSaves(List<FileInfo> files)
    {
        bool mismatch = false;
        List<FileInfo> removeFiles = new List<FileInfo>();
        foreach (FileInfo saveInfo in files)
        {
            mismatch = false;
            using (ZipFile zipFile = ZipFile.Read(saveInfo.FullName))
            {
                ZipEntry lockEntry = zipFile["Lock"];

                if (lockEntry != null)
                {
                    if (!string.IsNullOrEmpty(lockEntry.Comment))
                    {
                        if (!SaveLoadManager.CheckVersionCompability(lockEntry.Comment))
                        {
                            mismatch = true;
                        }
                    }
                    else
                    {
                        mismatch = true;
                    }
                }
                else
                {
                    mismatch = true;
                }
            }
            if (mismatch == true)
                removeFiles.Add(saveInfo);
        }

        foreach (FileInfo removeFile in removeFiles)
        {
            files.Remove(removeFile);
        }
        removeFiles.Clear();
    }

    /// <summary>
    /// Reads every line of the stream and replaces each tab with a space, so a line of a, tab, b
    /// becomes "a b". A first pass counts the lines only to size the list at count + 1, and the
    /// base stream is then rewound for the real pass. The rewind works without discarding the
    /// reader's buffer because the first pass has read to the end. The reader and its stream are
    /// closed before returning.
    /// </summary>
    public List<string> Load(StreamReader streamReader, bool checkVersion = true)
    {
        StreamReader reader = streamReader;
        string line;
        int lineCounter = 0;
        while ((line = reader.ReadLine()) != null)
        {
            lineCounter++;
        }

        reader.BaseStream.Position = 0;
        line = string.Empty;

        List<string> contents = new List<string>(lineCounter + 1);
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Replace("\t", " ");
            contents.Add(line);
        }
        reader.Close();
        return contents;
    }

    /// <summary>
    /// Returns the first line of the file, or null if the file is empty.
    /// </summary>
    public string LoadChecksum(string filename)
    {
        string checksum = string.Empty;
        using (StreamReader reader = new StreamReader(filename))
        {
            checksum = reader.ReadLine();
        }
        return checksum;
    }

    /// <summary>
    /// Both overloads return only the direct subfolders of path.
    /// </summary>
    private void GetSaveFolders(string path, out string[] output)
    {
        output = Directory.GetDirectories(path);
    }

    private string[] GetSaveFolders(string path)
    {
        string[] saveFolders = Directory.GetDirectories(path);
        return saveFolders;
    }

    /// <summary>
    /// Full paths of every .WoMSaveFile under path, subfolders included.
    /// </summary>
    private string[] GetSaveFiles(string path)
    {
        string[] saveFiles = Directory.GetFiles(path, "*.WoMSaveFile", SearchOption.AllDirectories);
        return saveFiles;
    }

    /// <summary>
    /// Hashes from the stream's current position to its end, so callers rewind to 0 first. Each of
    /// the 64 hash bytes is appended as a decimal number with no separator. For example, bytes 5,
    /// 200, 17 give "520017", so the string length varies from 64 to 192 characters.
    /// </summary>
    private string GenerateChecksum(MemoryStream memoryStream)
    {
        using (SHA512 mySHA512 = SHA512.Create())
        {
            byte[] hash = mySHA512.ComputeHash(memoryStream);
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sBuilder.Append(hash[i]);
            }
            return sBuilder.ToString();
        }
    }

    /// <summary>
    /// Writes the checksum with no newline to a file named Lock inside path, replacing any existing
    /// file.
    /// </summary>
    private void SaveChecksum(string checksum, string path)
    {
        using (StreamWriter writer = new StreamWriter(path + "/Lock"))
        {
            writer.Write(checksum);
        }
    }

    /// <summary>
    /// Both checks are needed, since the Autosave folder can be missing even when the save folder
    /// exists.
    /// </summary>
    public void CheckSaveDirectoriesExist(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        if (!Directory.Exists(path + "/Autosave"))
        {
            Directory.CreateDirectory(path + "/Autosave");
        }
    }
}
