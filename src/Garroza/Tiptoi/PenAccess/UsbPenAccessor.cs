using Garroza.Tiptoi.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess
{
    public class UsbPenAccessor : UnitySingleton<UsbPenAccessor>
    {
        #region [CONSTANTS]
        private const string GmeFile = ".gme";
        private const string RavFile = ".rav";
        private const string ZipFile = ".zip";
        private const string KeyFile = ".tiptoi.key";
        private const string UpdFile = ".upd";
        private const string TempFileFormat = ".temp";
        private const string Italia = "ITALIA";
        private const string IOsHiddenFile = "._";

        private const string SongsFolder = "songs/";
        private const string StoriesFolder = "stories/";
        private const string LanguageFolder = "/LanguageFiles/";
        private const string SupperLanguage = "SupperLanguage.txt";
        private const string REV1UpdateFilename = "update.upd";
        private const string SystemFolder = "system/";
        private const string LanguageInfo = "LanguageInfo.txt";
        private const string LanguageInfoMT = "LanguageInfoMT.txt";
        private const string LanguageInfo2 = "LanguageInfo2.txt";
        private const string LanguageInfo4N = "LanguageInfo4N.txt";
        private const string LanguageInfo4E = "LanguageInfo4E.txt";
        private const string LanguageInfo5N = "LanguageInfo5N.txt";
        private const string LanguageInfo5E = "LanguageInfo5E.txt";
        private const string LanguageInfo6E = "LanguageInfo6E.txt";

        private const int ConvertCoefToMB = 1000000;

        private const int NumberOfIDsBytes = 4;
        private const int PositionOfIDsBytes = 20;

        private const int PositionOfLanguageBytes = 90;
        private const int NumberOfLanguageBytes = 6;

        private const int PositionOfVersionBytes = 82;
        private const int NumberOfVersionBytes = 8;
        #endregion

        #region [WINDOWS IMPORT]
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable,
                                                      out ulong lpTotalNumberOfBytes,
                                                      out ulong lpTotalNumberOfFreeBytes);
        #endregion

        private UsbPenAccessor()
        {
            // Constructor only for singleton initialization
        }

        /// <summary>
        /// Gets the identifier of the product represented by the given GME file.
        /// </summary>
        /// <param name="fileGme">path to file and filename</param>
        /// <returns>GME ID</returns>
        /// <exception cref="FileNotFoundException">If file does not exists.</exception>
        public int GetGmeId(string fileGme)
        {
            if (!File.Exists(fileGme))
                throw new FileNotFoundException("GME file not found", fileGme);

            int gmeID = 0;
            // Only the first 24 bytes are needed: the ID is the four bytes at offsets 20..23.
            byte[] gmeContent = new byte[PositionOfIDsBytes + NumberOfIDsBytes];
            try
            {
                using (var file = new FileStream(fileGme, FileMode.Open, FileAccess.Read))
                {
                    file.Read(gmeContent, 0, PositionOfIDsBytes + NumberOfIDsBytes);

                    byte[] gmeIDsBytes = new byte[0];
                    for (int i = PositionOfIDsBytes; i < PositionOfIDsBytes + NumberOfIDsBytes; i++)
                    {
                        // Read only start positions of the end ID and gme ID
                        AddByteToArray(gmeIDsBytes, gmeContent[i], out gmeIDsBytes);
                    }
                    // The ID is read as a little-endian Int32, in the machine byte order
                    // BitConverter uses. Bytes 01 00 00 00 give ID 1.
                    gmeID = BitConverter.ToInt32(gmeIDsBytes, 0);
                    // If crash, just return 0 to identify a file with no ID
                    file.Close();
                }
            }
            catch
            {
                // nothing to handle, ID remains 0
            }
            return gmeID;
        }

        /// <summary>
        /// Gets the language of the product represented by the given GME file.
        /// </summary>
        /// <param name="fileGme">path to gme file</param>
        /// <returns>The product language</returns>
        public Language GetProductLanguage(string fileGme)
        {
            if (!File.Exists(fileGme))
                throw new FileNotFoundException("GME file not found", fileGme);

            if (!fileGme.Contains(GmeFile))
                throw new InvalidOperationException("The given file " + fileGme + " is not a GME file.");

            var gmeLanguage = GetGmeLanguage(fileGme);
            var StringLanguage = Language.GERMAN;
            if (!string.IsNullOrEmpty(gmeLanguage))
            {
                if (gmeLanguage == Italia) //The Italian language is represented in TipToiManager by ITALIAN
                    StringLanguage = Language.ITALIAN;
                else
                    StringLanguage = (Language)Enum.Parse(typeof(Language), gmeLanguage);
            }
            return StringLanguage;
        }


        /// <summary>
        /// Gets the version from the given GME file.
        /// </summary>
        /// <param name="fileGme">path to gme file</param>
        /// <returns>The product version</returns>
        public string GetProductVersion(string fileGme)
        {
            if (!File.Exists(fileGme))
                throw new FileNotFoundException("GME file not found", fileGme);

            if (!fileGme.Contains(GmeFile))
                throw new InvalidOperationException("The given file " + fileGme + " is not a GME file.");

            string gmeVersion;
            // Reads 90 bytes. The version occupies offsets 82..89 as eight ASCII digits in the
            // form yyyyMMdd, for example "20180315".
            byte[] gmeContent = new byte[PositionOfLanguageBytes];
            try
            {
                using (var file = new FileStream(fileGme, FileMode.Open, FileAccess.Read))
                {
                    file.Read(gmeContent, 0, PositionOfLanguageBytes);
                    byte[] gmeVersionsBytes = new byte[0];
                    for (int i = PositionOfVersionBytes; i < PositionOfVersionBytes + NumberOfVersionBytes; i++)
                    {
                        AddByteToArray(gmeVersionsBytes, gmeContent[i], out gmeVersionsBytes);
                    }
                    gmeVersion = System.Text.Encoding.UTF8.GetString(gmeVersionsBytes);
                    DateTime date;
                    // If the eight bytes are not a valid date, a copy shifted one byte earlier
                    // (offsets 81..88) is used instead. That fallback is returned even if it is
                    // also not a date.
                    if (!DateTime.TryParseExact(gmeVersion, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date))
                    {
                        gmeVersionsBytes = new byte[0];
                        // This case is for handle the bad versions codification
                        for (int i = PositionOfVersionBytes - 1; i < PositionOfVersionBytes - 1 + NumberOfVersionBytes; i++)
                        {
                            AddByteToArray(gmeVersionsBytes, gmeContent[i], out gmeVersionsBytes);
                        }
                        gmeVersion = System.Text.Encoding.UTF8.GetString(gmeVersionsBytes);
                    }
                    file.Close();
                }
            }
            catch
            {
                gmeVersion = string.Empty;
            }
            return gmeVersion;
        }

        /// <summary>
        /// Initializes the usb with the given language and the files that the product requires.
        /// </summary>
        /// <param name="language">The target product language</param>
        /// <param name="onComplete">action to invoke on success; returning target language.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public void Initialize(Language language, Generation generation, OnComplete<Language> onComplete, OnError onError)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            try
            {
                // SupperLanguage.txt on the pen root holds the language name followed by CRLF. Any
                // existing copy is deleted first so the file is rewritten from scratch.
                string languageFilePath = PathToUsb + SupperLanguage;
                // If already exists we delete it
                if (File.Exists(languageFilePath))
                {
                    File.Delete(languageFilePath);
                }

                // We create the language file
                StreamWriter writer = File.CreateText(languageFilePath);
                writer.Write(language + "\r\n");
                writer.Close();
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
                return;
            }

            // After the language name is written, the generation's language-info file is
            // refreshed. onComplete reports the requested language, not the copied path.
            RepairLanguageFile(generation, repaired => onComplete?.Invoke(language), onError);
        }

        /// <summary>
        /// Initializes the usb with the given language and installs the file given as 'firmware'.
        /// </summary>
        /// <param name="language">The target product language</param>
        /// <param name="fileFirmware">The firmware as an ".upd" file</param>
        /// <param name="correctCheckSum">The correct checksum for validation</param>
        /// <param name="generation">pen generation</param>
        /// <param name="onComplete">action to invoke on success; returning target language.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        /// <exception cref="ArgumentNullException">If firmware is invalid.</exception>
        public void Initialize(Language language, string fileFirmware, string correctCheckSum, Generation generation, OnComplete<Language> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (string.IsNullOrEmpty(fileFirmware))
            {
                onError?.Invoke(new ArgumentNullException("fileFirmware", "firmware string null or empty"));
                return;
            }

            // VerifyFirmwareCheckSum throws rather than returning false when the file is missing
            // or the expected checksum is empty. Those exceptions escape this method instead of
            // reaching onError.
            if(!VerifyFirmwareCheckSum(fileFirmware, correctCheckSum))
            {
                onError?.Invoke(new InvalidChecksumException($"Checksum is not correct for firmware {fileFirmware} (expected: {correctCheckSum})."));
                return;
            }

            // The firmware checksum is checked before anything is written. The language setup then
            // runs first, and the firmware is installed only from its success callback.
            Initialize(language, generation, prepared =>
            {
                InstallFirmware(fileFirmware, language, generation, complete => onComplete?.Invoke(language), onError, onProgress);
            }, onError);
        }

        /// <summary>
        /// Verifies that the given file is correct.
        /// </summary>
        /// <param name="fileName">The file to check.</param>
        /// <param name="onComplete">action to invoke on success; returning result.</param>
        /// <param name="onError">action to invoke on failure</param>
        public void VerifyProductCheckSum(string fileName, OnComplete<bool> onComplete, OnError onError,
                                          OnProgress onProgress = null)
        {
            VerifyProductCheckSumInternal(PathToUsb + fileName, onComplete, onError, onProgress);
        }

        private void VerifyProductCheckSumInternal(string file, OnComplete<bool> onComplete, OnError onError,
                                                   OnProgress onProgress = null)
        {
            if (!File.Exists(file))
            {
                onError?.Invoke(new FileNotFoundException("File not found", file));
                return;
            }

            ReadAllBytesAsync(file, buffer =>
            {
                // A file of four bytes or fewer has no payload in front of the checksum. It is
                // reported as invalid rather than as an error.
                if (buffer.Length <= 4)
                {
                    onComplete.Invoke(false);
                    return;
                }

                int check = 0;
                // Sums every byte except the last four, each masked to 0..255, into an int. The
                // last four bytes of the file hold the stored checksum that this sum is compared
                // against.
                for (int i = 0; i < buffer.Length - 4; i++)
                {
                    check += (255 & buffer[i]);
                }
                var stream = new MemoryStream();
                using (BinaryWriter streamWriter = new BinaryWriter(stream))
                {
                    // BinaryWriter writes the int in little-endian order, so a sum of 0x00012345
                    // becomes the hex string "45230100". The trailing four file bytes are
                    // hex-formatted in file order, so the stored value must also be little-endian
                    // for the two strings to match.
                    streamWriter.Write(check);
                }
                var byteArray = stream.ToArray();
                var result = new StringBuilder();
                foreach (byte currbyte in byteArray)
                {
                    result.AppendFormat("{0:x2}", currbyte);
                }
                var checkInFile = result.ToString();
                result.Clear();
                for (int i = buffer.Length - 4; i < buffer.Length; i++)
                {
                    result.AppendFormat("{0:x2}", buffer[i]);
                }
                onComplete.Invoke(checkInFile.Equals(result.ToString()));
            }, onError, onProgress);
        }

        /// <summary>
        /// Installs the given file into the usb device.
        /// </summary>
        /// <param name="file">The file</param>
        /// <param name="onComplete">action to invoke on success; returning target file.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="FileNotFoundException">If file is not found.</exception>
        /// <exception cref="InvalidChecksumException">If any checksum is invalid.</exception>
        /// <exception cref="InvalidOperationException">If the file has not the correct extension.</exception>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public void InstallProduct(string file, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (!File.Exists(file))
            {
                onError?.Invoke(new FileNotFoundException("File not found", file));
                return;
            }

            if (!file.Contains(GmeFile))
            {
                onError?.Invoke(new InvalidOperationException("The given file " + file + " is not a GME file."));
                return;
            }

            VerifyProductCheckSumInternal(file, valid =>
            {
                if (!valid)
                {
                    onError?.Invoke(new InvalidChecksumException("Checksum for file " + file + " is invalid."));
                    return;
                }

                try
                {
                    // We find the gme file in the given file, since a gme can be an action.
                    string[] fileSegments = file.Split('/');
                    string fileName = string.Empty;
                    foreach (string fileSegment in fileSegments)
                    {
                        if (fileSegment.Contains(GmeFile))
                        {
                            fileName = fileSegment;
                            break;
                        }
                    }

                    // We build the path
                    fileName = PathToUsb + fileName;

                    WriteFileToPen(file, fileName, onComplete, onError, onProgress, cancel);
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            }, onError);
        }

        /// <summary>
        /// Installs the given file into the usb device using given checksum's correctness.
        /// </summary>
        /// <param name="file">The file</param>
        /// <param name="correctChecksum">The correct checksum for validation</param>
        /// <param name="language">The language the file was made for</param>
        /// <param name="generation">The generation the file was made for.</param>
        /// <param name="onComplete">action to invoke on success; returning target file.</param>
        /// <param name="onError">action to invoke on failure</param>
        public void InstallFirmware(string file, string correctChecksum, Language language, Generation generation, OnComplete<string> onComplete,
                                    OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (!VerifyFirmwareCheckSum(file, correctChecksum))
            {
                onError?.Invoke(new InvalidChecksumException("Checksum is not correct for firmware " + file + " (expected: " + correctChecksum +")."));
                return;
            }

            InstallFirmware(file, language, generation, complete => onComplete?.Invoke(file), onError, onProgress);
        }

        /// <summary>
        /// Installs the given audiofile ("rav") into the usb device.
        /// </summary>
        /// <param name="file">The file to be installed</param>
        /// <param name="audioFolder">Specifies to which memory folder in the pen it will be saved to. <see cref="Common.AudioFolder"/> for all possible memory folder.</param>
        /// <param name="onComplete">action to invoke on success; returning target file.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="FileNotFoundException">If file is not found.</exception>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        /// <exception cref="ArgumentException">If .rav file is not part of a pack.</exception>
        public void InstallAudio(string file, AudioFolder audioFolder, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (!File.Exists(file))
            {
                onError?.Invoke(new FileNotFoundException("File not found", file));
                return;
            }

            try
            {
                // We find the rav file in the given file.
                string[] fileSegments = file.Split('/');
                string fileName = string.Empty;
                foreach (string fileSegment in fileSegments)
                {
                    // The first path segment ending in ".rav" (any case) becomes the target name.
                    // If none matches, the name stays empty and the target is a folder path.
                    if (fileSegment.EndsWith(RavFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileName = fileSegment;
                        break;
                    }
                }

                // We build the path
                switch (audioFolder)
                {
                    case AudioFolder.SONGS:
                        if (!Directory.Exists(PathToUsb + SongsFolder))
                            Directory.CreateDirectory(PathToUsb + SongsFolder);

                        fileName = PathToUsb + SongsFolder + fileName;
                        break;

                    case AudioFolder.STORIES:
                        if (!Directory.Exists(PathToUsb + StoriesFolder))
                            Directory.CreateDirectory(PathToUsb + StoriesFolder);

                        fileName = PathToUsb + StoriesFolder + fileName;
                        break;

                    // For any other folder value, fileName is used as is and is not prefixed with
                    // the USB path.
                    default:
                        break;
                }

                WriteFileToPen(file, fileName, onComplete, onError, onProgress, cancel);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Installs the given audio container ("zip") into the usb device.
        /// </summary>
        /// <param name="fileZip">the container file</param>
        /// <param name="folder">
        /// Specifies to which memory folder in the pen it will be saved to.
        /// <see cref="Common.AudioFolder"/> for all possible destinaion folders.
        /// </param>
        /// <param name="onComplete">
        /// action to perform on success; returning target file.
        /// </param>
        /// <param name="onError">
        /// action to perform on failure
        /// </param>
        public void InstallAudioContainer(string fileZip, AudioFolder folder, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            CoroutineUtils.StartSmoothCoroutine(this, InstallAudioContainerInternal(fileZip, folder, onComplete, onError, onProgress, cancel));
        }

        private string GetFilenameFromPath(string filePath)
        {
            string[] fileSegments = filePath.Split('/');
            return fileSegments[fileSegments.Length - 1];
        }

        private IEnumerator InstallAudioContainerInternal(string sourceZip, AudioFolder folder, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                yield break;
            }

            if (!File.Exists(sourceZip))
            {
                onError?.Invoke(new FileNotFoundException("Audio container source file not found.", sourceZip));
                yield break;
            }

            // Set by the write callback after unzipping. The coroutine below polls it every frame,
            // so onComplete fires only after extraction and removal of the zip. If the write
            // fails, done stays false and the loop keeps waiting.
            bool done = false;
            try
            {
                var fileName = GetFilenameFromPath(sourceZip);
                // Any folder value other than SONGS goes to the stories folder.
                var directory = (AudioFolder.SONGS.Equals(folder) ? PathToUsb + SongsFolder : PathToUsb + StoriesFolder);
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                var di = new DirectoryInfo(directory);
                // Removes leftover "<name>*.tmp" files from an earlier attempt for the same
                // container before the new copy is written.
                var deleteMask = Path.GetFileNameWithoutExtension(fileName) + "*.tmp";
                di.GetFiles(deleteMask).ToList().ForEach(f => File.Delete(f.FullName));

                WriteFileToPen(sourceZip, directory + fileName, complete =>
                {
                    // The zip is copied to the pen first and extracted there into the target
                    // folder. The copied archive is then deleted, so only the extracted audio
                    // files remain.
                    ZipUtil.Unzip(directory + fileName, directory);
                    File.Delete(directory + fileName);
                    done = true;
                }, onError, onProgress, cancel);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
                yield break;
            }
            // don't do any work after this line that shouldn't be part of the error callback
            while (!done)
                yield return null;
            onComplete?.Invoke(sourceZip);
        }

        /// <summary>
        /// Uninstalls the given file from the usb device. For an audio product, it needs the "rav", not the "zip"
        /// </summary>
        /// <param name="fileName">The file to uninstall</param>
        /// <param name="onComplete">action to invoke on success</param>
        /// <param name="onError">action to invoke on failure</param>
        public void UninstallProduct(string fileName, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                onError?.Invoke(new FileNotFoundException("File not found", fileName));
                return;
            }

            try
            {
                var rootfiles = Directory.GetFiles(PathToUsb);
                foreach (var rootfile in rootfiles)
                {
                    // Matching is a case-insensitive substring test on the full path, and only the
                    // first match is deleted. "._" files are skipped because macOS creates them as
                    // resource-fork copies next to real files.
                    if (rootfile.Contains(fileName, StringComparison.InvariantCultureIgnoreCase) && !rootfile.Contains(IOsHiddenFile)) // the _ file is created on macs
                    {
                        File.Delete(rootfile);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
                return;
            }

            onComplete?.Invoke(fileName);
        }

        /// <summary>
        /// Uninstalls the given audio file from the pen.
        /// </summary>
        /// <param name="fileName">The file to uninstall</param>
        /// <param name="onComplete">action to invoke on success</param>
        /// <param name="onError">action to invoke on failure</param>
        public void UninstallAudio(string fileName, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                onError?.Invoke(new FileNotFoundException("File not found", fileName));
                return;
            }

            try
            {
                // A ".rav" name is looked for only in the stories folder. Any other extension
                // deletes nothing but still reports completion.
                if (fileName.EndsWith(RavFile, StringComparison.CurrentCultureIgnoreCase))
                {
                    string pathTostoryWithRav = PathToUsb + StoriesFolder + fileName;
                    if (File.Exists(pathTostoryWithRav))
                    {
                        File.Delete(pathTostoryWithRav);
                    }
                }
                else if (fileName.EndsWith(ZipFile, StringComparison.CurrentCultureIgnoreCase))
                {
                    var di = new DirectoryInfo(PathToUsb + SongsFolder);
                    // A zip name is uninstalled by deleting every "<name>*.rav" in the songs
                    // folder. This is the reverse of the grouping in InstalledAudioProducts.
                    var deleteMask = Path.GetFileNameWithoutExtension(fileName) + "*.rav";
                    di.GetFiles(deleteMask).ToList().ForEach(f => File.Delete(f.FullName));
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
                return;
            }

            onComplete?.Invoke(fileName);
        }

        /// <summary>
        /// Writes the given file into the pen device.
        /// </summary>
        /// <param name="keyFile">the content of the file to write</param>
        /// <param name="onComplete">action to invoke on success; returning target file.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public void WriteKeyFile(byte[] keyFile, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            try
            {
                // The key file is always written as ".tiptoi.key" inside the pen's system folder,
                // replacing any existing one.
                string fileName = PathToUsb + SystemFolder + KeyFile;

                WriteFileToPen(keyFile, fileName, onComplete, onError, onProgress);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Removes the key file if found on the pen.
        /// </summary>
        /// <param name="onComplete">action to invoke on success; returning target file.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public void DeleteKeyFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            try
            {
                string fileName = PathToUsb + SystemFolder + KeyFile;

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                onComplete?.Invoke(fileName);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Changes the language of the pen to an available product language.
        /// </summary>
        /// <param name="language">The language</param>
        /// <param name="filePath">The filepath to the gme file containing the correct language</param>
        /// <param name="onComplete">action to invoke on success; returning target language.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        /// <exception cref="FileNotFoundException">If file is not found.</exception>
        public void ChangeLanguage(Language language, string filePath, Generation generation, OnComplete<Language> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (!File.Exists(filePath))
            {
                onError?.Invoke(new FileNotFoundException("File not found", filePath));
                return;
            }

            try
            {
                // Mismatched GME files are deleted before the firmware write starts. A later
                // firmware failure does not bring them back.
                DeleteAllGme(language);
                InstallFirmware(filePath, language, generation, complete => onComplete?.Invoke(language), onError, onProgress);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Verifies that the language file of the pen match with the appropriate for the generation.
        /// </summary>
        /// <param name="generation">Generation of the pen.</param>
        /// <returns>If the language file is correct.</returns>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        /// <exception cref="InvalidOperationException">if no language file can be found; indicating the generation is unsupported.</exception>
        public bool VerifyLanguageFile(Generation generation)
        {
            if (!HasPenDrive)
                throw new NoPenConnectedException();

            string folder;
            string file = GetLanguageFile(out folder, generation);
            // An empty or null file name means no language file applies. That is valid only for
            // REV1, so an unknown generation returns false.
            if (string.IsNullOrEmpty(file))
            {
                // Rev1
                return generation == Generation.REV1;
            }

            // A missing file on the pen counts as invalid. Otherwise the pen copy must match the
            // bundled copy byte for byte.
            if (!File.Exists(PathToUsb + folder + file))
            {
                return false;
            }

            var penData = File.ReadAllBytes(PathToUsb + folder + file);
            var appData = File.ReadAllBytes(Application.streamingAssetsPath + LanguageFolder + file);
            return penData.SequenceEqual(appData);
        }

        /// <summary>
        /// Writes the correct language file for the generation.
        /// </summary>
        /// <param name="generation">The generation of the pen.</param>
        /// <param name="onComplete">action on completion</param>
        /// <param name="onError">action on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        /// <exception cref="InvalidOperationException">if no language file can be found; indicating the generation is unsupported.</exception>
        public void RepairLanguageFile(Generation generation, OnComplete<string> onComplete, OnError onError)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            try
            {
                string folder;
                string file = GetLanguageFile(out folder, generation);
                if (!string.IsNullOrEmpty(file))
                {
                    var source = Application.streamingAssetsPath + LanguageFolder + file;
                    var destinationFolder = PathToUsb + folder;
                    var destination = destinationFolder + file;
                    if (!Directory.Exists(destinationFolder))
                        Directory.CreateDirectory(destinationFolder);
                    // File.Copy without overwrite fails if the target exists, so the old file is
                    // removed first.
                    if (File.Exists(destination))
                        File.Delete(destination);

                    File.Copy(source, destination);

                    onComplete.Invoke(destination);
                }
                else if (generation == Generation.REV1)
                {
                    onComplete?.Invoke(string.Empty);
                }
                else
                {
                    onError?.Invoke(new InvalidOperationException("No language file found"));
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Removes the recordings from USB.
        /// </summary>
        /// <param name="onComplete">action to invoke on success; returning target language.</param>
        /// <param name="onError">action to invoke on failure</param>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public void DeleteRecordings(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            try
            {
                // Recordings live as "*.rec" files in top-level folders whose names end in "book".
                // A folder left empty after deletion is removed too.
                foreach (string dir in Directory.GetDirectories(PathToUsb, "*book", SearchOption.TopDirectoryOnly))
                {
                    foreach (var item in Directory.GetFiles(dir, "*.rec", SearchOption.TopDirectoryOnly))
                    {
                        if (File.Exists(item))
                        {
                            File.Delete(item);
                        }
                    }

                    if (!Directory.EnumerateFileSystemEntries(dir).Any())
                    {
                        Directory.Delete(dir);
                    }
                }
                onComplete?.Invoke(new object());
            }
            catch (Exception exception)
            {
                onError?.Invoke(exception);
            }
        }

        #region [PRIVATE METHODS]
        /// <summary>
        /// Returns a new array one element longer, holding the old contents followed by newValue.
        /// The input is never modified, and each call copies the whole array.
        /// </summary>
        public static void AddByteToArray(byte[] array, byte newValue, out byte[] result)
        {
            int newIndex = array.Length + 1;
            result = new byte[newIndex];
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = array[i];
            }
            result[newIndex - 1] = newValue;
        }

        private void WriteFileToPen(byte[] fileBytes, string destinationFilePath, OnComplete<string> onComplete,
                                    OnError onError, Optional<string> correctFWChecksum,
                                    OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            try
            {
                string tempFilePath;
                // Computes the temp path (same folder, same base name, ".temp" extension), creates
                // the folder and removes any leftover temp file. This must run before the write
                // starts, since FileMode.Create on the temp path would otherwise append to nothing
                // stale but the folder might not exist.
                PreparePathsForTempWriting(destinationFilePath, out tempFilePath);

                // The old destination is removed before writing starts. A failed or cancelled
                // write therefore leaves no file at all, rather than the previous version.
                if (File.Exists(destinationFilePath))
                {
                    File.Delete(destinationFilePath);
                }

                OnComplete<string> onWriteFileToPenComplete = filePath =>
                {
                    // The temp file is verified before the rename. This keeps a bad firmware image
                    // from ever appearing under its final name on the pen.
                    if (correctFWChecksum.IsPresent && !VerifyFirmwareCheckSum(tempFilePath, correctFWChecksum.Get()))
                    {
                        File.Delete(tempFilePath);
                        // This exception is thrown inside the write-complete callback, not passed
                        // to onError. Whatever catches it is WriteAllBytesAsync's catch, which
                        // deletes the file again and then reports through the error wrapper.
                        throw new InvalidChecksumException("The checksum for " + destinationFilePath + " is invalid.");
                    }
                    // The data is written to a ".temp" sibling and renamed only when complete, so
                    // an interrupted copy never leaves a partial file under the real name. The
                    // destination was deleted up front because File.Move fails if the target
                    // exists.
                    File.Move(tempFilePath, destinationFilePath);
                    onComplete?.Invoke(destinationFilePath);
                };
                // Clean-up wrapper for failures: it removes both the final and the temp file
                // before passing the exception on to the caller's onError.
                OnError onWriteFileToPenError = exception =>
                {
                    if (File.Exists(destinationFilePath))
                    {
                        File.Delete(destinationFilePath);
                    }
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                    onError?.Invoke(exception);
                };

                WriteAllBytesAsync(tempFilePath, fileBytes, onWriteFileToPenComplete, onWriteFileToPenError, onProgress, cancel);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        private void WriteFileToPen(string sourceFilePath, string destinationFilePath, OnComplete<string> onComplete,
                                    OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            byte[] fileBytes = File.ReadAllBytes(sourceFilePath);
            WriteFileToPen(fileBytes, destinationFilePath, onComplete, onError, onProgress, cancel);
        }

        private void WriteFileToPen(byte[] fileBytes, string destinationFilePath, OnComplete<string> onComplete,
                                    OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            WriteFileToPen(fileBytes, destinationFilePath, onComplete, onError, Optional<string>.Empty(), onProgress, cancel);
        }

        private void DeleteAllGme(Language languageEnum)
        {
            if (string.IsNullOrEmpty(PathToUsb))
            {
                return;
            }

            List<string> gmeFiles = GetFiles(PathToUsb, GmeFile);

            // Deletes every GME whose language differs from the target. A file with no readable
            // language counts as German, so it is removed only when the target is not German.
            for (int i = gmeFiles.Count - 1; i >= 0; i--)
            {
                string gmeLanguage = GetGmeLanguage(gmeFiles[i]);
                // An empty result here means the header could not be read, since GetGmeLanguage
                // returns "GERMAN" for a blank language field.
                if (string.IsNullOrEmpty(gmeLanguage) && languageEnum != Language.GERMAN)
                {
                    if (File.Exists(gmeFiles[i]))
                    {
                        File.Delete(gmeFiles[i]);
                    }
                }
                else if ((languageEnum.ToString() != gmeLanguage) && !(languageEnum == Language.ITALIAN && gmeLanguage == Italia) && !string.IsNullOrEmpty(gmeLanguage))
                {
                    if (File.Exists(gmeFiles[i]))
                    {
                        File.Delete(gmeFiles[i]);
                    }
                }
            }
        }

        private List<string> GetFiles(string path, string filter)
        {
            List<string> result = new List<string>();
            if (!Directory.Exists(path))
            {
                // return empty list
                return result;
            }

            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                // Uses a plain substring test, so any file whose path contains the filter text is
                // matched. Paths containing "._" are excluded as macOS metadata files.
                if (file.Contains(filter) && !file.Contains(IOsHiddenFile)) // the _ file is created on macs
                {
                    result.Add(file);
                }
            }

            return result;
        }

        private string GetFWCheckSum(string file)
        {
            byte[] buffer = File.ReadAllBytes(file);
            int check = 0;
            // This sums every byte of the file, with no trailing checksum excluded. The int can
            // wrap on very large files, and both sides of any comparison wrap the same way.
            foreach (var currBuffer in buffer)
            {
                check += (255 & currBuffer);
            }
            var stream = new MemoryStream();
            using (BinaryWriter streamWriter = new BinaryWriter(stream))
            {
                streamWriter.Write(check);
            }
            var byteArray = stream.ToArray();
            // Unlike the product checksum, the bytes are reversed into big-endian order and
            // upper-cased. A sum of 0x00012345 gives "00012345", so the expected firmware checksum
            // must use this exact form.
            Array.Reverse(byteArray, 0, byteArray.Length);
            var result = new StringBuilder();
            foreach (byte currbyte in byteArray)
            {
                result.AppendFormat("{0:x2}", currbyte);
            }
            return result.ToString().ToUpper();
        }

        private List<LanguageInfo> ParseLanguageFile(string text, out int initCount)
        {
            var ListLanguageInfo = new List<LanguageInfo>();
            var text2 = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
            initCount = 0;
            // Read the Init count
            if (Int32.TryParse(text2[0], out initCount))
            {
                for (var index = 1; index < text2.Length; index++)
                {
                    if (string.IsNullOrEmpty(text2[index])) break;
                    var text3 = text2[index].Split(' ');
                    if (text3.Length == 0) // Line end character
                        continue;

                    // if the file language extension is different to "upd", means that this pen can not support that language
                    if (!text3[2].EndsWith(UpdFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        break;
                    }

                    // int.Parse and Enum.Parse throw on a malformed entry. The exception
                    // propagates to the caller's try block.
                    var languageInfo = new LanguageInfo(int.Parse(text3[0]), (Language)Enum.Parse(typeof(Language), text3[1]), text3[2]);
                    ListLanguageInfo.Add(languageInfo);
                }
            }

            return ListLanguageInfo;
        }

        /// <summary>
        /// Maps a pen generation to its language-info file name and the pen folder it belongs in.
        /// REV1 returns an empty string (it has no such file) and an unknown generation returns
        /// null. REV2 and REV3 keep their file in the pen root, so folder stays null and
        /// concatenates as an empty string.
        /// </summary>
        private static string GetLanguageFile(out string folder, Generation generation)
        {
            folder = null;
            switch (generation)
            {
                case Generation.REV1:
                    return string.Empty;
                case Generation.REV2:
                    return UsbPenAccessor.LanguageInfo;
                case Generation.REV3:
                    return LanguageInfoMT;
                case Generation.REV4:
                case Generation.REV5:
                case Generation.REV6:
                case Generation.REV11:
                    folder = SystemFolder;
                    return LanguageInfo2;
                case Generation.REV7:
                    folder = SystemFolder;
                    return LanguageInfo4N;
                case Generation.REV8:
                    folder = SystemFolder;
                    return LanguageInfo4E;
                case Generation.REV9:
                    folder = SystemFolder;
                    return LanguageInfo5N;
                case Generation.REV10:
                    folder = SystemFolder;
                    return LanguageInfo5E;
                case Generation.REV12:
                    folder = SystemFolder;
                    return LanguageInfo6E;
                default:
                    return null;
            }
        }

        private string GetGmeLanguage(string fileGme)
        {
            string gmeLanguage;
            try
            {
                using (var file = new FileStream(fileGme, FileMode.Open, FileAccess.Read))
                {
                    byte[] gmeContent = new byte[PositionOfLanguageBytes + NumberOfLanguageBytes];
                    file.Read(gmeContent, 0, PositionOfLanguageBytes + NumberOfLanguageBytes);

                    byte[] gmeLanguageBytes = new byte[0];
                    for (int i = PositionOfLanguageBytes; i < PositionOfLanguageBytes + NumberOfLanguageBytes; i++)
                    {
                        // Zero bytes are dropped, so a short code padded with NULs, for example
                        // "FRENCH" in all six bytes or a shorter name, decodes without trailing
                        // nulls.
                        if (gmeContent[i] != 0)
                        {
                            AddByteToArray(gmeLanguageBytes, gmeContent[i], out gmeLanguageBytes);
                        }
                    }
                    file.Close();
                    // A language field that is entirely zero means German.
                    if (gmeLanguageBytes.Length == 0) // If doesn't contains a specific language -> Default is German
                    {
                        return Language.GERMAN.ToString();
                    }
                    gmeLanguage = System.Text.Encoding.UTF8.GetString(gmeLanguageBytes);
                    var EncodingLanguage = Language.UNINITIALIZED;
                    // ITALIA is accepted as is even though it is not an enum name.
                    // GetProductLanguage maps it to ITALIAN.
                    if (!gmeLanguage.Equals(Italia) && !Enum.TryParse(gmeLanguage, out EncodingLanguage))
                        // This case is for handle the bad languages codification, normally this Case never will be execute
                    {
                        gmeLanguageBytes = new byte[0];
                        // If the decoded text is neither ITALIA nor an enum name, the six bytes
                        // are read again starting one byte earlier, at offset 89. The result of
                        // this retry is returned without further checking.
                        for (int i = PositionOfLanguageBytes - 1;
                            i <
                            PositionOfLanguageBytes - 1 + NumberOfLanguageBytes;
                            i++)
                        {
                            if (gmeContent[i] != 0)
                            {
                                AddByteToArray(gmeLanguageBytes, gmeContent[i], out gmeLanguageBytes);
                            }
                        }
                        gmeLanguage = System.Text.Encoding.UTF8.GetString(gmeLanguageBytes);
                    }
                }
            }
            catch
            {
                gmeLanguage = string.Empty;
            }
            return gmeLanguage;
        }

        private void InstallFirmware(string file, Language language, Generation generation, OnComplete<string> onComplete,
                                     OnError onError, OnProgress onProgress = null)
        {
            if (!HasPenDrive)
            {
                onError?.Invoke(new NoPenConnectedException());
                return;
            }

            if (!File.Exists(file))
            {
                onError?.Invoke(new FileNotFoundException("File not found", file));
                return;
            }

            if (!file.EndsWith(UpdFile, StringComparison.CurrentCultureIgnoreCase))
            {
                onError?.Invoke(new InvalidOperationException(file + " is not an UPD file."));
                return;
            }

            // Rejects the write before anything on the pen is touched, if the generation's
            // compatibility table lacks the target language.
            if (!PenInfo.LanguageCompatibilty[generation].Contains(language))
            {
                onError?.Invoke(new InvalidOperationException("The pen does not support the target language."));
                return;
            }

            try
            {
                string fileName = GetFirmwareCorrectName(language, generation);
                // The checksum is taken from the source file before the copy. WriteFileToPen then
                // checks the written temp file against it, so a corrupted copy is deleted instead
                // of being moved into place.
                string checkSum = GetFWCheckSum(file);
                string fileLocation = PathToUsb + fileName;
                byte[] fileBytes = File.ReadAllBytes(file);

                WriteFileToPen(fileBytes, fileLocation, onComplete, onError, Optional<string>.Of(checkSum), onProgress);
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        private string GetFirmwareCorrectName(Language language, Generation generation)
        {
            string folder;
            string file = GetLanguageFile(out folder, generation);
            // Relies on GetLanguageFile returning empty only for REV1. A generation that returns
            // null would throw here, and the caller's try block reports it.
            if (file.Equals(""))
            // Rev1
            {
                return REV1UpdateFilename;
            }

            string path = Application.streamingAssetsPath + LanguageFolder + file;
            string umsg = File.ReadAllText(path, Encoding.UTF8);
            int initcount;
            // The firmware name comes from the bundled language-info file for this generation. It
            // is null if the language is not listed, and the later path then becomes the bare pen
            // root.
            string firmwareName = ParseLanguageFile(umsg, out initcount)
                .Where(info => info.language == language)
                .Select(info => info.firmwareName)
                .FirstOrDefault();

            return firmwareName;
        }

        private bool VerifyFirmwareCheckSum(string file, string correctChecksum)
        {
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("File not found", file);
            }

            // An empty expected checksum is treated as an error, not as "skip verification".
            if (string.IsNullOrEmpty(correctChecksum))
            {
                throw new InvalidChecksumException("The checksum for " + file + " is invalid (expected: " + correctChecksum + ").");
            }

            return GetFWCheckSum(file).Equals(correctChecksum);
        }

        /// <summary>
        /// This is async void, so exceptions never reach the caller. Every result, including
        /// failures, arrives only through the callbacks.
        /// </summary>
        private async void ReadAllBytesAsync(string fileName, OnComplete<byte[]> onComplete, OnError onError,
                                             OnProgress onProgress = null, CancellationTokenSource cancel = null, int chunkSizeDesired = 1024*1024)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open))
                {
                    bool hasBeenCancelled = false;
                    var buffer = new byte[stream.Length];
                    // Cancellation is checked only between chunks. A cancelled read reports
                    // OperationCanceledException instead of calling onComplete.
                    for (int offset = 0; offset < buffer.Length;)
                    {
                        if (cancel == null || !cancel.IsCancellationRequested)
                        {
                            int chunkSize = Math.Min(chunkSizeDesired, buffer.Length - offset);
                            // Each pass reads at most chunkSize bytes at the current offset, and the
                            // loop counter and the progress value advance by the bytes read. With a 3
                            // MB file and the default 1 MB chunk, progress is reported as 1/3, 2/3
                            // and then 1.
                            chunkSize = await stream.ReadAsync(buffer, offset, chunkSize);
                            offset += chunkSize;
                            onProgress?.Invoke((float) offset/buffer.Length);
                        }
                        else
                        {
                            hasBeenCancelled = true;
                            break;
                        }
                    }

                    stream.Dispose();
                    stream.Close();

                    if (!hasBeenCancelled)
                    {
                        onComplete?.Invoke(buffer);
                    }
                    else
                    {
                        onError?.Invoke(new OperationCanceledException($"Reading of file {fileName} has been cancelled."));
                    }
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Writes in 256 KB chunks so progress can be reported and cancellation honoured between
        /// chunks. Like the reader, it reports only through callbacks.
        /// </summary>
        private async void WriteAllBytesAsync(string fileName, byte[] bytes, OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null, int chunkSizeDesired = 256*1024)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Create))
                {
                    bool hasBeenCancelled = false;
                    for (int offset = 0; offset < bytes.Length; )
                    {
                        if (cancel == null || !cancel.IsCancellationRequested)
                        {
                            int chunkSize = Math.Min(chunkSizeDesired, bytes.Length - offset);
                            // The write runs on a worker thread, so the offset and chunkSize
                            // captured by the lambda are read before the loop advances them. This
                            // works because the await completes before offset changes.
                            await Task.Run(async () => { await stream.WriteAsync(bytes, offset, chunkSize); });
                            offset += chunkSize;
                            onProgress?.Invoke((float) offset/bytes.Length);
                        }
                        else
                        {
                            hasBeenCancelled = true;
                            break;
                        }
                    }

                    stream.Dispose();
                    stream.Close();

                    if (!hasBeenCancelled)
                    {
                        onComplete?.Invoke(fileName);
                    }
                    else
                    {
                        // On cancellation the partially written file is removed before the
                        // cancellation error is raised.
                        if (File.Exists(fileName))
                        {
                            Debug.Log("Deleting incomplete file " + fileName);
                            File.Delete(fileName);
                        }
                        onError?.Invoke(new OperationCanceledException($"Writing of file {fileName} has been cancelled."));
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by the onComplete callback, lands here. The
                // target file is removed and the error is reported.
                if (File.Exists(fileName))
                {
                    Debug.Log("Deleting incomplete file " + fileName);
                    File.Delete(fileName);
                }
                onError?.Invoke(e);
            }
        }

        private void PreparePathsForTempWriting(string filePath, out string tempFilePath)
        {
            // The temp file always sits in the destination's own folder. The rename is then a
            // same-volume move, and the folder is created here if needed.
            string normalizedFilePath = new FileInfo(filePath).Directory.FullName;
            if (!Directory.Exists(normalizedFilePath))
            {
                Directory.CreateDirectory(normalizedFilePath);
            }

            string pathSeparatorChar = Path.DirectorySeparatorChar.ToString();
            if (!normalizedFilePath.EndsWith(pathSeparatorChar))
            {
                normalizedFilePath += pathSeparatorChar;
            }
            // Only the extension is replaced, so "update.upd" becomes "update.temp". Two targets
            // that differ only in extension would share one temp path.
            tempFilePath = normalizedFilePath + Path.GetFileNameWithoutExtension(filePath) + TempFileFormat;
            TryDeleteTempFile(tempFilePath);
        }

        private static void TryDeleteTempFile(string tempFilePath)
        {
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }
        }

        #endregion

        #region [PROPERTIES]
        /// <summary>
        /// A list of all products installed in the usb device.
        /// </summary>
        /// <returns>All products installed in the usb device.</returns>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public List<string> InstalledProducts
        {
            get
            {
                List<string> products = new List<string>();
                if (!HasPenDrive)
                {
                    throw new NoPenConnectedException();
                }

                // Full paths are returned by GetFiles. The USB root prefix is stripped below so
                // callers get names relative to the pen root.
                products = GetFiles(PathToUsb, GmeFile);

                for (int i = 0; i < products.Count; i++)
                {
                    products[i] = products[i].Remove(0, PathToUsb.Length);
                }

                return products;
            }
        }

        /// <summary>
        /// A list of all musics/stories installed in the usb device.
        /// </summary>
        /// <returns>All musics/stories installed in the usb device.</returns>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public List<string> InstalledAudioProducts
        {
            get
            {
                if (!HasPenDrive)
                {
                    throw new NoPenConnectedException();
                }

                string songsPath = PathToUsb + SongsFolder;
                string storiesPath = PathToUsb + StoriesFolder;
                // Song files are expected to look like "<container>-NN....rav". Group 1 recovers
                // the container name, so "abc-01.rav" and "abc-02.rav" both list as "abc.zip". A
                // name with no match yields an empty group, which lists as ".zip".
                var regex = new Regex(@"(.*)(-\d{2}.*\.rav)");

                var songs = new List<String>(0);
                GetFiles(songsPath, RavFile).Select(GetFilenameFromPath).ToList().ForEach(s =>
                {
                    var zipFile = regex.Match(s).Groups[1].Value;
                    // Several tracks map to one container, so each container name is added only
                    // once. Stories are listed per file, without grouping.
                    if (!songs.Contains(zipFile + ZipFile))
                        songs.Add(zipFile + ZipFile);
                });
                List<string> stories = GetFiles(storiesPath, RavFile).Select(GetFilenameFromPath).ToList();
                return songs.Concat(stories).ToList();
            }
        }

        /// <summary>
        /// A list of all recordings in the usb device.
        /// </summary>
        /// <returns>All recordings in the usb device.</returns>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public List<string> Recordings
        {
            get
            {
                List<string> result = new List<string>();
                // Unlike the other properties, this one does not check for a connected pen first.
                foreach (string dir in Directory.GetDirectories(PathToUsb, "*book", SearchOption.TopDirectoryOnly))
                {
                    if (Directory.Exists(dir))
                    {
                        result.AddRange(Directory.GetFiles(dir, "*.rec", SearchOption.TopDirectoryOnly).ToList());
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// The free space available in the usb device in MB.
        /// </summary>
        /// <returns>The free space in the usb device available in MegaBytes.</returns>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public int FreeSpace
        {
            get
            {
                if (!HasPenDrive)
                {
                    throw new NoPenConnectedException();
                }

                int freeSpace = 0;

                // This is only a workaround since the platform specific does not compile in all platforms properly
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:             // Mac in Unity editor -> Mac implementation
                    case RuntimePlatform.OSXPlayer:             // Mac standalone player
                        // Byte counts are divided by 1,000,000 (decimal MB), not 1,048,576, and
                        // truncated. 2,500,000 bytes report as 2.
                        freeSpace = (int) (Usb.AvailableFreeSpace/ConvertCoefToMB);
                        break;
                    case RuntimePlatform.WindowsEditor:         // Windows in Unity editor -> Windows implementation
                    case RuntimePlatform.WindowsPlayer:         // Windows standalone player
                        ulong FreeBytesAvailable;
                        ulong TotalNumberOfBytes;
                        ulong TotalNumberOfFreeBytes;

                        // Usb.Name is the drive root. On failure the Win32 error is logged and 0
                        // MB is returned instead of throwing.
                        if (!GetDiskFreeSpaceEx(Usb.Name, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes))
                        {
                            Debug.Log(string.Format("Error occurred: {0}", Marshal.GetExceptionForHR(Marshal.GetLastWin32Error()).Message));
                        }
                        else
                        {
                            freeSpace = (int) (FreeBytesAvailable/ConvertCoefToMB);
                        }
                        break;
                }

                return freeSpace;
            }
        }

        /// <summary>
        /// The used space in the usb device in MB.
        /// </summary>
        /// <returns>The used space in the usb device in MB.</returns>
        /// <exception cref="NoPenConnectedException">If no pen is connected.</exception>
        public int UsedSpace
        {
            get
            {
                if (!HasPenDrive)
                {
                    throw new NoPenConnectedException();
                }

                int usedSpace = 0;

                // This is only a workaround since the platform specific does not compile in all platforms properly
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:             // Mac in Unity editor -> Mac implementation
                    case RuntimePlatform.OSXPlayer:             // Mac standalone player
                        usedSpace = (int) ((Usb.TotalSize - Usb.AvailableFreeSpace)/ConvertCoefToMB);
                        break;
                    case RuntimePlatform.WindowsEditor:         // Windows in Unity editor -> Windows implementation
                    case RuntimePlatform.WindowsPlayer:         // Windows standalone player
                        ulong FreeBytesAvailable;
                        ulong TotalNumberOfBytes;
                        ulong TotalNumberOfFreeBytes;

                        if (!GetDiskFreeSpaceEx(Usb.Name, out FreeBytesAvailable, out TotalNumberOfBytes, out TotalNumberOfFreeBytes))
                        {
                            Debug.Log(string.Format("Error occurred: {0}", Marshal.GetExceptionForHR(Marshal.GetLastWin32Error()).Message));
                        }
                        else
                        {
                            // Used space is total minus the caller's available bytes, so
                            // quota-limited free space counts as used.
                            usedSpace = (int) ((TotalNumberOfBytes - FreeBytesAvailable)/ConvertCoefToMB);
                        }
                        break;
                }

                return usedSpace;
            }
        }

        public List<ProductInfo> InstalledProductList
        {
            get
            {
                List<ProductInfo> result = new List<ProductInfo>();
                string[] filePaths = GetFiles(PathToUsb, GmeFile).ToArray();
                foreach (string file in filePaths)
                {
                    Exception exception = null;

                    string filename = "";
                    int id = 0;
                    Language language = Language.GERMAN;
                    string version = "";

                    try
                    {
                        // The filename is relative to the pen root, matching InstalledProducts.
                        filename = file.Remove(0, PathToUsb.Length);
                        id = GetGmeId(file);
                        language = GetProductLanguage(file);
                        version = GetProductVersion(file);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Unable to parse file, filename=" + file);
                        exception = ex;
                    }

                    // A product is listed only if its ID is positive and no step threw. Files that
                    // fail to parse are logged and left out.
                    if (id > 0 && exception == null)
                    {
                        ProductInfo info = new ProductInfo();
                        info.filename = filename;
                        info.id = id;
                        info.language = language;
                        info.version = version;

                        result.Add(info);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Checks whether a pen is connected or not.
        /// </summary>
        /// <returns>True if a pen is connected; False otherwise.</returns>
        public static bool HasPenDrive
        {
            get { return PenConnection.HasPenDrive; }
        }

        /// <summary>
        /// The information about the usb device connected. It returns null if there is not an available usb device.
        /// </summary>
        /// <returns>the DriveInfo of the attached device</returns>
        private static DriveInfo Usb
        {
            get { return PenConnection.DriveWithPenLogFile; }
        }

        private static string PathToUsb
        {
            get { return PenConnection.PenDrivePath; }
        }

        #endregion
    }
}
