/*
 * Moves sessions between a packed session file and a working folder under the app's persistent
 * data path. Saving copies the working media folder into a staging folder and writes a
 * binary-serialized core plus addendum beside it as a .mmmcore file. It then zips the staging
 * folder to the chosen path. Loading tells a bare serialized core apart from a zipped package,
 * unpacks into the temp folder and reads the core and optional addendum. It then renames the core
 * and media folder to the fixed current-session names that the media helpers work on.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System;

namespace TorradorSessionMaker
{
    public class SessionFileHandler
    {
        /// <summary>
        /// Name of the working media folder under the temp path; despite the extension, the code
        /// treats it as a directory.
        /// </summary>
        private const string currentSessionPath = "current_session.temp";

        public static void SaveSessionFile(Session_1_1 sessionData, string filePath)
        {
            string tempPath = GetTemporaryPath();

            string newSessionName = Path.GetFileNameWithoutExtension(filePath);
            Debug.Log("newSessionName: " + newSessionName);
            // The working folder is created if absent, so the copy below has a source even for a
            // session with no media; DirectoryCopy throws on a missing source.
            if (!Directory.Exists(tempPath + currentSessionPath))
            {
                Directory.CreateDirectory(tempPath + currentSessionPath);
            }

            // The staging folder is wiped and recreated so files from an earlier save cannot end
            // up in the new archive.
            if (Directory.Exists(Application.persistentDataPath+"/saving/"))
                Directory.Delete(Application.persistentDataPath + "/saving/", true);
            Directory.CreateDirectory(Application.persistentDataPath + "/saving/");


            Debug.Log("renaming " + tempPath + "current_session.temp to " + tempPath + newSessionName);

            // Media go into a subfolder named after the target file, e.g. a target named Calm with
            // any extension gives the subfolder Calm and the core file Calm.mmmcore.
            DirectoryCopy(tempPath + currentSessionPath, Application.persistentDataPath + "/saving/" + newSessionName, true);

            var sessionFileName = newSessionName + ".mmmcore";



            // The addendum follows the core, which version 1 tells the readers.
            sessionData.formatVersion = 1;
            // Core and addendum are written one after the other into the same stream;
            // LoadSessionFile reads them back in this order.
            BinaryFormatter binarySerializer = new BinaryFormatter();
            FileStream sessionStream = File.Create(Application.persistentDataPath + "/saving/" + sessionFileName);
            binarySerializer.Serialize(sessionStream, sessionData.getSessionCore()); //adding this to fix missing core to allow loaded sessions to play without resaving
            binarySerializer.Serialize(sessionStream, sessionData.getAddedndumV1());
            sessionStream.Close();

            // Removes the core that LoadSessionFile left in the temp root under the fixed name
            // before the archive is built.
            string existingCore = tempPath + "current_session.mmmcore";
            if (File.Exists(existingCore))
            {
                File.Delete(existingCore);
            }

            Debug.Log("trying to save to: " + filePath);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // The whole staging folder, core file and media subfolder together, is compressed into
            // one archive at the target path, after which the staging folder is deleted.
            lzip.compressDir(Application.persistentDataPath + "/saving/", 3, filePath);

            //clean up this temp folder!
            
            if (Directory.Exists(Application.persistentDataPath + "/saving/"))
                Directory.Delete(Application.persistentDataPath + "/saving/", true);
        }

        /// <summary>
        /// Returns the loaded session. It returns null when the unpacked content holds no .mmmcore
        /// file, and in that case any .mmmfinal file found is moved to the fixed name that
        /// LoadFinalizedSession reads.
        /// </summary>
        public static Session_1_1 LoadSessionFile(string filePath)
        {
            var shortName = Path.GetFileNameWithoutExtension(filePath);
            var fileName = Path.GetFileName(filePath);
            BinaryFormatter binaryDeserializer = new BinaryFormatter();
            binaryDeserializer.Binder = new SessionManager.SessionFileBinder();
            FileStream sessionStream = File.Open(filePath, FileMode.Open);
            bool sessionHasCore = false;
            // The first read only probes the format: if the file itself starts with a serialized
            // Session it is a bare core file, and any exception means it is handled as a zip
            // package.
            try
            {
                _ = (Session)binaryDeserializer.Deserialize(sessionStream);
                sessionHasCore = true;

            }
            catch (Exception e) { }
            sessionStream.Close();
            string path = GetTemporaryPath();
            if (sessionHasCore)
            {
                try
                {
                    // A bare core is copied into the temp folder under its own name, and an empty
                    // media folder named after it is created so the rename at the end still finds
                    // a folder.
                    File.Copy(filePath, path + fileName,true);
                    Directory.CreateDirectory(path + shortName);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            } else
            {
                //old version, zipped session
                int[] outputFileLen = new int[1];
                lzip.decompress_File(filePath, path,outputFileLen, null,null,null); 
                fileName = fileName + "core";
            }



            // When the unpacked content sits inside a saving folder, as SaveSessionFile packs it,
            // its contents are lifted to the temp root and the folder is removed so the core
            // search below can see them.
            if (Directory.Exists(path + "/saving/"))
            {
                //then this was zip with a mmmcore for legacy purposes

                //move everything to directory level instead of deeper and copy mmmcore
                try
                {
                    DirectoryCopy(path + "/saving/", path, true);

                    Directory.Delete(path + "/saving/", true);
                }
                catch (Exception e)
                {
                    // A failed move is only logged; the core search then runs on whatever is in
                    // the temp root.
                    Debug.Log("move failed? "+e);
                }
            }



            // If several .mmmcore files exist, the last one in listing order is used; when none is
            // found, the empty result fails the File.Exists check below.
            var sessionCoreFile = FindCoreFileInPath(path);


            if (!File.Exists(sessionCoreFile))
            {
                var finalizedFile = FindFinalFileInPath(path);
                if (!string.IsNullOrEmpty(finalizedFile))
                {
                    // The finalized description is given the fixed name that LoadFinalizedSession
                    // opens.
                    File.Move(finalizedFile, GetTemporaryPath() + "current_session.mmmfinal" );
                }

                return null;
            }

            binaryDeserializer = new BinaryFormatter();
            binaryDeserializer.Binder = new SessionManager.SessionFileBinder();
            sessionStream = File.Open(sessionCoreFile, FileMode.Open);
            Session_1_1 loadedSessionData = null;
            // The core's formatVersion tells whether an addendum follows in the same stream:
            // version 1 reads both, and any other value is wrapped with a null addendum.
            try
            {
                var sessionCore = (Session) binaryDeserializer.Deserialize(sessionStream);

                if (sessionCore.formatVersion == 1)
                {
                    SessionAddendumV1 addendum = (SessionAddendumV1)binaryDeserializer.Deserialize(sessionStream);
                    loadedSessionData = new Session_1_1(sessionCore, addendum);
                }
                else
                {
                    loadedSessionData = new Session_1_1(sessionCore,null);
                }


            } catch(Exception e)
            {
                // A failed read is only logged and leaves the result null, yet the renames below
                // still run.
                Debug.LogError(e.Message);
            }


            sessionStream.Close();
            // The core is renamed to the fixed current-session name that SaveSessionFile deletes
            // before building the next archive.
            File.Move(sessionCoreFile, path + "current_session.mmmcore");

            // The media folder named after the file becomes the working folder the media helpers
            // use, e.g. Calm becomes current_session.temp.
            if (Directory.Exists(path + shortName))
            {
                Debug.Log("renaming " + path + shortName + " to " + path + currentSessionPath);
                Directory.Move(path + shortName, path + currentSessionPath);
            }


            return loadedSessionData;
        }



        /// <summary>
        /// Every temp path in this class starts from here; the trailing slash lets names be
        /// appended directly.
        /// </summary>
        public static string GetTemporaryPath()
        {
            return Application.persistentDataPath + "/temp/";
        }



        /// <summary>
        /// Reads one serialized FinalSessionDescription using the same binder as sessions;
        /// exceptions from opening or reading reach the caller, while the using block closes the
        /// stream.
        /// </summary>
        private static FinalSessionDescription OpenFinalizedSession(string finalDescription)
        {
            BinaryFormatter binaryDeserializer = new BinaryFormatter();
            binaryDeserializer.Binder = new SessionManager.SessionFileBinder();
            FinalSessionDescription fileSessionDescription;
            using (FileStream sessionStream = File.Open(finalDescription, FileMode.Open))
                fileSessionDescription = (FinalSessionDescription)binaryDeserializer.Deserialize(sessionStream);
            Debug.Log("finalized file opened successfully");

            return fileSessionDescription;
        }

        private static string FindFinalFileInPath(string targetFolder)
        {
            return FindFileOfTypeInPath(".mmmfinal", targetFolder);
        }

        private static string FindCoreFileInPath(string targetFolder)
        {
            return FindFileOfTypeInPath(".mmmcore", targetFolder);
        }

        /// <summary>
        /// Scans only the top level of the folder with an exact, case-sensitive extension match and
        /// returns the last match in listing order, or an empty string when nothing matches.
        /// </summary>
        private static string FindFileOfTypeInPath(string filetype, string targetFolder)
        {
            var files = Directory.GetFiles(targetFolder);
            string res = "";
            foreach (var file in files)
            {
                if (filetype.Equals(Path.GetExtension(file)))
                {
                    res = file;
                }
            }

            return res;
        }

        /// <summary>
        /// Copies the files recursively, overwriting existing ones at the destination, and includes
        /// subfolders only when copySubDirs is set; a missing source throws
        /// DirectoryNotFoundException.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                    string temppath = Path.Combine(destDirName, file.Name);
                    file.CopyTo(temppath, true);
            }


            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        #region temp folder methods

        /// <summary>
        /// Empties the temp folder but keeps the folder itself; when the folder is missing, nothing
        /// happens.
        /// </summary>
        public static void ResetTempFolder()
        {
            CleanFolder(GetTemporaryPath());
        }

        /// <summary>
		/// Cleans the folder located at the specified path.
		/// </summary>
		private static void CleanFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            DirectoryInfo projectDirectory = new DirectoryInfo(path);

            // First, delete files in the root folder.
            foreach (FileInfo file in projectDirectory.GetFiles())
            {
                file.Delete();
            }

            // Second, delete sub directories.
            foreach (DirectoryInfo subDirectory in projectDirectory.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }

        #endregion

        #region media importer

        /// <summary>
        /// Copies the chosen audio file into the working folder, overwriting one of the same name,
        /// and gives the model only the bare file name, which getPathForAudioFile later joins back
        /// onto the folder.
        /// </summary>
        public static void CopyAudioFileAndUpdateSessionModel(string filePath)
        {
            string tempPath = GetTemporaryPath();
            if (!Directory.Exists(tempPath + currentSessionPath))
            {
                Directory.CreateDirectory(tempPath + currentSessionPath);
            }

            //copy audio filet oa static folder
            string outfile = tempPath + currentSessionPath + "/" + Path.GetFileName(filePath);
            File.Copy(filePath, outfile, true);


            CurrentSessionModel.SetAudioFileLoaded(Path.GetFileName(outfile));
        }



        /// <summary>
        /// Returns the full paths of the files in the sublimpics subfolder, or an empty array when
        /// either folder is missing.
        /// </summary>
        public static string[] GetSublimPictures()
        {
            string tempPath = GetTemporaryPath();

            List<string> filelist = new List<string>();

            if (!Directory.Exists(tempPath + currentSessionPath) || !Directory.Exists(tempPath + currentSessionPath + "/sublimpics"))
            {
                return filelist.ToArray();
            }


            filelist.AddRange(Directory.GetFiles(tempPath + currentSessionPath + "/sublimpics"));

            return filelist.ToArray();
        }

        public static void AddSublimPictures(string[] filePaths)
        {
            string tempPath = GetTemporaryPath() +currentSessionPath;
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            if (!Directory.Exists(tempPath+"/sublimpics"))
            {
                Directory.CreateDirectory(tempPath + "/sublimpics");
            }

            // Files are copied by name alone, so when two sources share a file name, the one
            // copied last is kept.
            for (int i = 0; i < filePaths.Length; i++)
            {
                var targetOutPath = tempPath + "/sublimpics/" + Path.GetFileName(filePaths[i]);
                File.Copy(filePaths[i], targetOutPath, true);
            }
        }

        /// <summary>
        /// Deletes the first picture whose file name matches exactly, then stops; the folders are
        /// created first so the listing cannot fail on a missing folder.
        /// </summary>
        public static void RemoveSubliminalPicture(string selectedItemName)
        {
            string tempPath = GetTemporaryPath() +currentSessionPath;

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            if (!Directory.Exists(tempPath + "/sublimpics"))
            {
                Directory.CreateDirectory(tempPath + "/sublimpics");
            }

            var files = Directory.GetFiles(tempPath + "/sublimpics");
            for (int i = 0; i < files.Length; i++)
            {
                if (Path.GetFileName(files[i]).Equals(selectedItemName))
                {
                    File.Delete(files[i]);
                    return;
                }
            }

            //do nothing if doesnt exist, should not happen currently
        }


        /// <summary>
        /// Clears every .mp3, .ogg and .wav file from the top level of the working folder, whatever
        /// name is passed in; nothing happens when the folder is missing.
        /// </summary>
        public static void RemoveAudioFile(string currentSessionAudiofile)
        {
            string tempPath = GetTemporaryPath() + currentSessionPath;

            if (!Directory.Exists(tempPath))
            {
                return;
            }
            var mp3File = Directory.GetFiles(tempPath, "*.mp3");
            if (mp3File.Length != 0)
            {
                for (int i = 0; i < mp3File.Length; i++)
                {
                    File.Delete(mp3File[i]);
                }
            }

            var oggFile = Directory.GetFiles(tempPath, "*.ogg");
            if (oggFile.Length != 0)
            {
                for (int i = 0; i < oggFile.Length; i++)
                {
                    File.Delete(oggFile[i]);
                }
            }

            var wavFile = Directory.GetFiles(tempPath, "*.wav");
            if (wavFile.Length != 0)
            {
                for (int i = 0; i < wavFile.Length; i++)
                {
                    File.Delete(wavFile[i]);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no working folder exists; otherwise it joins the name onto
        /// the folder without checking that the file exists.
        /// </summary>
        public static string getPathForAudioFile(string currentSessionAudiofile)
        {
            string tempPath = GetTemporaryPath() + currentSessionPath;

            if (!Directory.Exists(tempPath))
            {
                return "";
            }

            return tempPath+"/"+ currentSessionAudiofile;
        }
        #endregion

        #region finalized media

        /// <summary>
        /// Reads the description that LoadSessionFile moved to the fixed .mmmfinal name in the temp
        /// root.
        /// </summary>
        public static FinalSessionDescription LoadFinalizedSession()
        {
            return OpenFinalizedSession(GetTemporaryPath() + "current_session.mmmfinal");
        }

        #endregion
    }
}
