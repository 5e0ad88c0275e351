/*
 * Unpacks session archives into a target folder with the lzip plugin, including an extra step for
 * finalized sessions. UnzipTemporaryFile first unzips the archive. HandleNewFinalizedSessions then
 * looks for .mmmfinal descriptors in the folder and reads each with a type-restricted
 * BinaryFormatter. It decrypts the matching .mmmmm file with a key built from the description's
 * name, unzips the result and deletes the temporary files. Last, UnzipTemporaryFile scans the
 * archive's entry names for a core file and returns its name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Text;

public static class TorradorFileHandler
{
	/// <summary>
	/// Returns null when either unzip step fails, an empty string when no entry name ends in
	/// mmmcore, and otherwise the last such entry name.
	/// </summary>
	public static String UnzipTemporaryFile(String sourcefile, String targetFolder)
	{
		if (!Directory.Exists(targetFolder))
		{
			Directory.CreateDirectory(targetFolder);
		}

		int[] unziperrorcode = new int[1];

		// A status of 1 counts as success; the one-element array receives the plugin's error code.
		int unzipStatus = lzip.decompress_File(sourcefile, targetFolder, unziperrorcode, null, null, null);
		Debug.Log("Tried to unzip session to " + targetFolder);
		Debug.Log("unzipstatus: " + unzipStatus);
		if (unzipStatus != 1)
		{
			return null;
		}

        bool finalizedSessionsSuccess = HandleNewFinalizedSessions(targetFolder);

        if (!finalizedSessionsSuccess)
        {
            return null;
        }

        string allNamesString = "";
        string foundCoreFile = "";

		// getFileInfo fills lzip.ninfo with the entry names, read here in step with uinfo and
		// cinfo.
		lzip.getFileInfo(sourcefile, null);
		if (lzip.ninfo != null)
		{
			for (int i = 0; i < lzip.ninfo.Count; i++)
			{
				allNamesString += lzip.ninfo[i] + " - " + lzip.uinfo[i] + " / " + lzip.cinfo[i] + "\n";
                if(lzip.ninfo[i].EndsWith("mmmcore"))
                {
                    foundCoreFile = lzip.ninfo[i];
                }
			}
		}

		return foundCoreFile;
	}

    private static bool HandleNewFinalizedSessions(string targetFolder)
    {
        // Scans every file now in the target folder, including those the caller just unzipped.
        string[] fileEntries = Directory.GetFiles(targetFolder);

        foreach (String filename in fileEntries)
        {
            if (".mmmfinal".Equals(Path.GetExtension(filename)))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new FinalSessionBinder();
                FinalSessionDescription fileData;
                using (FileStream fileStream = System.IO.File.Open(filename, FileMode.Open))
                    fileData = (FinalSessionDescription)bf.Deserialize(fileStream);
                // The key bytes are the UTF-32 encoding of the description's name followed by a
                // fixed suffix. Changing either gives different keys, and existing files would no
                // longer decrypt.
                byte[] ki = Encoding.UTF32.GetBytes(fileData.Name + "MindMelt");
                String torradorName = Path.GetFileNameWithoutExtension(filename);
                // DecryptSession writes next to its input with one more m appended, so name.mmmmm
                // becomes name.mmmmmm, the file unzipped next.
                DecryptSession(targetFolder + "/" + torradorName + ".mmmmm", ki);

                int[] unziperrorcode = new int[1];

                int unzipStatus = lzip.decompress_File(targetFolder + "/" + torradorName + ".mmmmmm", targetFolder, unziperrorcode, null, null, null);
                Debug.Log("Tried to unzip session to " + targetFolder);
                Debug.Log("unzipstatus: " + unzipStatus);
                if (unzipStatus != 1)
                {
                    // The temporary files are removed whether the unzip fails or succeeds.
                    CleanUpFinalizeTempFiles(targetFolder + "/" + torradorName);
                    return false;
                }

                CleanUpFinalizeTempFiles(targetFolder + "/" + torradorName);
            }
        }
        return true;
    }

    /// <summary>
    /// Limits what the formatter may create. Allowed are types from the assembly of
    /// FinalSessionDescription, primitives, enums, string and a few common value types, plus arrays
    /// and List&lt;&gt; of allowed types. Anything else, or a name that cannot be resolved, throws
    /// SerializationException and aborts the import.
    /// </summary>
    private sealed class FinalSessionBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError false, Type.GetType returns null for a name it cannot resolve, and
            // that null is rejected below.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in session description: " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() != typeof(List<>))
                {
                    return false;
                }
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
                return true;
            }
            return type.Assembly == typeof(FinalSessionDescription).Assembly
                || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
        }
    }

    /// <summary>
    /// Deletes the four files that share one base name; File.Delete does not throw when a file is
    /// already gone.
    /// </summary>
    private static void CleanUpFinalizeTempFiles(String name)
    {
        File.Delete(name + ".torrador");
        File.Delete(name + ".mmmfinal");
        File.Delete(name + ".mmmmm");
        File.Delete(name + ".mmmmmm");
    }

    private static void DecryptSession(String filepath, byte[] ki)
    {
        Byte[] bytes = System.IO.File.ReadAllBytes(filepath);
        System.IO.File.WriteAllBytes(filepath + "m", EncryptionTool.Decrypt(bytes,ki));
    }

    /// <summary>
    /// Replaces any file at the path with a new empty one and returns the open stream, which the
    /// caller must dispose.
    /// </summary>
    public static FileStream createTransmittableSessionFileStream(String filePath)
    {
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        return File.Create(filePath);
    }
}
