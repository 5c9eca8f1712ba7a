/*
 * Parses a pen log file into a PenLogFile. The raw bytes are split into UTF-8 words at 0x00 and
 * 0xFF bytes, and fixed word positions give the serial number, firmware descriptor, language and
 * MCU. ReadFrom stores the path and the word list in static fields that every read helper uses, so
 * it must run before them, and each call replaces the previous file's state. Firmware version,
 * initialized flag and generation are all derived from the descriptor. The MCU is read before the
 * language because a missing language word is accepted only for the MCU3201 default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Garroza.Tiptoi.Common;
using UnityEngine;
using Generation = Garroza.Tiptoi.Common.Generation;

namespace Garroza.Tiptoi.PenAccess
{
    public static class PenLogFileReader
    {
        /// <summary>
        /// Word positions follow the order PenLogFileWriter writes the fields in; REV1 files carry
        /// no language or MCU words.
        /// </summary>
        private const int FIELD_INDEX_SERIAL_NUMBER = 0;
        private const int FIELD_INDEX_FIRMWARE_DESCRIPTOR = 1;
        private const int FIELD_INDEX_LANGUAGE = 2;
        private const int FIELD_INDEX_MCU = 3;

        private static string _logFilePath;
        private static List<string> _logFileWords;

        public static PenLogFile ReadFrom(string logFilePath)
        {
            _logFilePath = logFilePath;
            _logFileWords = ExtractWordsFrom(File.ReadAllBytes(_logFilePath));
            
            var firmwareDescriptor = ReadFirmwareDescriptor();
            var firmwareVersion = GetFirmwareVersion(firmwareDescriptor);
            var initialized = IsInitialized(firmwareDescriptor);
            var mcu = ReadMcu();
            var language = ReadLanguage(mcu);
            var generation = GetGeneration(mcu, firmwareDescriptor, language);

            var serialNumber = ReadSerialNumber();

            return new PenLogFile(firmwareDescriptor, firmwareVersion, initialized, mcu, language, generation, serialNumber);
        }

        private static string ReadFirmwareDescriptor()
        {
            return ReadPenLogFileField(FIELD_INDEX_FIRMWARE_DESCRIPTOR);
        }

        /// <summary>
        /// Removes every "MT", then parses the trailing digits: three for an initialized
        /// descriptor, two for one containing "pre". For example "2xx105MT" becomes "2xx105" and
        /// yields 105; a non-numeric tail throws InvalidOperationException.
        /// </summary>
        private static int GetFirmwareVersion(string firmwareDescriptor)
        {
            const string suffix = "MT";
            if (firmwareDescriptor.Contains(suffix))
            {
                firmwareDescriptor = firmwareDescriptor.Replace(suffix, string.Empty);
            }
            var amountOfDigitsInFirmwareVersion = IsInitialized(firmwareDescriptor) ? 3 : 2;
            if (!int.TryParse(firmwareDescriptor.Substring(firmwareDescriptor.Length - amountOfDigitsInFirmwareVersion), out var firmwareVersion))
            {
                throw new InvalidOperationException($"Could not read firmware version from {_logFilePath}");
            }
            return firmwareVersion;
        }

        /// <summary>
        /// Picks the generation from the MCU constant, the descriptor's first character read as a
        /// digit, and its third character. For MCU3203L with a leading 2 or 3, an UNINITIALIZED
        /// language separates REV5 from REV4 and REV6 from REV11. A non-digit first character makes
        /// int.Parse throw FormatException, and any unlisted combination reaches the final
        /// InvalidOperationException.
        /// </summary>
        private static Generation GetGeneration(string mcu, string firmwareDescriptor, Language language)
        {
            bool FwVersionStartsWith(int number) => int.Parse(firmwareDescriptor[0].ToString()).Equals(number);
            bool FwVersionThirdLetterIs(char letter) => firmwareDescriptor[2].Equals(letter);

            if (mcu == PenLogFile.MCU3201) return Generation.REV1;
            if (mcu == PenLogFile.MCU3202N)
            {
                // The search skips the first two characters, so only a later "MT" marks REV3.
                return firmwareDescriptor.Substring(2).Contains("MT") 
                    ? Generation.REV3 
                    : Generation.REV2;
            }
            if (mcu == PenLogFile.MCU3203L)
            {
                if (FwVersionStartsWith(2)) return language != Language.UNINITIALIZED ? Generation.REV4 : Generation.REV5;
                if (FwVersionStartsWith(3))
                {
                    return language != Language.UNINITIALIZED ? Generation.REV11 : Generation.REV6;
                }
                if (FwVersionStartsWith(4))
                {
                    if (FwVersionThirdLetterIs('N')) return Generation.REV7;
                    if (FwVersionThirdLetterIs('E')) return Generation.REV8;
                }
                if (FwVersionStartsWith(5))
                {
                    if (FwVersionThirdLetterIs('N')) return Generation.REV9;
                    if (FwVersionThirdLetterIs('E')) return Generation.REV10;
                }
            }
            if (mcu == PenLogFile.MCU3205L && FwVersionStartsWith(6) && FwVersionThirdLetterIs('E'))
                return Generation.REV12;

            throw new InvalidOperationException($"Could not read pen generation from {_logFilePath} with mcu={mcu}, firmwareDescriptor={firmwareDescriptor}, language={language}");
        }

        private static Language ReadLanguage(string mcu)
        {
            Language language;
            if (_logFileWords.Count > FIELD_INDEX_LANGUAGE)
            {
                string languageString = _logFileWords[FIELD_INDEX_LANGUAGE];
                // "ITALIA" is the word PenLogFileWriter writes for ITALIAN. Other words go through
                // case-sensitive Enum.TryParse, and any word it rejects becomes UNINITIALIZED.
                if ("ITALIA".Equals(languageString, StringComparison.CurrentCultureIgnoreCase))
                {
                    language = Language.ITALIAN;
                }
                else
                {
                    if (!Enum.TryParse(languageString, out language))
                    {
                        language = Language.UNINITIALIZED;
                    }
                }
            }
            else if (mcu == PenLogFile.MCU3201)
            {
                language = Language.GERMAN;
            }
            else
            {
                throw new InvalidOperationException($"Could not read language from {_logFilePath}");
            }

            return language;
        }

        private static bool IsInitialized(string firmwareDescriptor)
        {
            return !firmwareDescriptor.Contains("pre", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A missing fourth word is read as the REV1 layout, where PenLogFileWriter omits the
        /// language and MCU fields.
        /// </summary>
        private static string ReadMcu()
        {
            try
            {
                return ReadPenLogFileField(FIELD_INDEX_MCU);
            }
            catch (InvalidOperationException)
            {
                return PenLogFile.MCU3201;
            }
        }


        private static string ReadSerialNumber()
        {
            return ReadPenLogFileField(FIELD_INDEX_SERIAL_NUMBER);
        }

        /// <summary>
        /// ReadMcu relies on this InvalidOperationException to detect a short file.
        /// </summary>
        private static string ReadPenLogFileField(int index)
        {
            string field;
            if (_logFileWords.Count > index)
            {
                field = _logFileWords[index];
            }
            else
            {
                throw new InvalidOperationException($"Could not read field at {index} from {_logFilePath}");
            }

            return field;
        }

        /// <summary>
        /// Empty words are never added, so a run of 0x00 and 0xFF bytes acts as one delimiter; the
        /// writer's zero padding plus its 0xFF run gives a single break. The last word is kept even
        /// without a trailing delimiter. An empty file returns null, not an empty list.
        /// </summary>
        private static List<string> ExtractWordsFrom(byte[] bytes)
        {
            if (bytes.Length == 0) return null;

            var words = new List<string>();
            var word = new byte[0];
            foreach (var b in bytes)
            {
                if (b != 0xFF && b != 0x00)
                {
                    UsbPenAccessor.AddByteToArray(word, b, out word);
                }
                else if (word.Length != 0)
                {
                    words.Add(Encoding.UTF8.GetString(word));
                    word = new byte[0];
                }
            }

            if (word.Length != 0)
            {
                words.Add(Encoding.UTF8.GetString(word));
            }

            return words;
        }
    }
}
