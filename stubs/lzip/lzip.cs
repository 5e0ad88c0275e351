// Stand-in for the lzip zip plugin: zip a folder's contents, unzip an archive into a folder, list an
// archive's entries; over the framework's zip classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class lzip
{
    // the entries of the archive last given to getFileInfo: names, uncompressed and compressed sizes
    public static List<string> ninfo = new List<string>();
    public static List<ulong> uinfo = new List<ulong>();
    public static List<ulong> cinfo = new List<ulong>();

    // zips what is in the folder (not the folder itself) at a level from 0 (stored) to 9; 1 on success
    public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive)
    {
        try
        {
            CompressionLevel level = levelOfCompression <= 0 ? CompressionLevel.NoCompression : levelOfCompression < 5 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            ZipFile.CreateFromDirectory(sourceDir, zipArchive, level, false);
            return 1;
        }
        catch (Exception e)
        {
            Debug.LogError("lzip: " + e.Message);
            return -1;
        }
    }

    // unzips the archive into the folder, replacing files of the same name; progress[0] counts the
    // files written; 1 on success
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] fileBuffer, int[] proc, string password)
    {
        try
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipArchive))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string target = Path.Combine(outPath, entry.FullName);
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                    if (progress != null) progress[0]++;
                }
            }
            return 1;
        }
        catch (Exception e)
        {
            Debug.LogError("lzip: " + e.Message);
            return -1;
        }
    }

    // fills ninfo, uinfo and cinfo with the archive's entries; the total uncompressed size, 0 when
    // the archive cannot be read
    public static ulong getFileInfo(string zipArchive, byte[] fileBuffer)
    {
        ninfo = new List<string>();
        uinfo = new List<ulong>();
        cinfo = new List<ulong>();
        ulong total = 0;
        try
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipArchive))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    ninfo.Add(entry.FullName);
                    uinfo.Add((ulong)entry.Length);
                    cinfo.Add((ulong)entry.CompressedLength);
                    total += (ulong)entry.Length;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("lzip: " + e.Message);
        }
        return total;
    }
}
