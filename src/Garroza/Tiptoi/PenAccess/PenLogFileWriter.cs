/*
 * Writes a PenLogFile in the fixed-width layout PenLogFileReader parses. Each text field is UTF-8
 * encoded into a zero-padded block, followed by a run of 0xFF bytes. The blocks are built in a
 * MemoryStream and written with a single File.WriteAllBytes call, which replaces any existing
 * file. REV1 output stops after the serial number and firmware, giving 32 bytes (8+8+10+6); other
 * generations add language and MCU blocks, giving 64 bytes.
 */
using System;
using System.IO;
using System.Text;
using Garroza.Tiptoi.Common;
using Generation = Garroza.Tiptoi.Common.Generation;

namespace Garroza.Tiptoi.PenAccess
{
    public static class PenLogFileWriter
    {
        public static void WriteTo(PenLogFile logFile, string filePath)
        {
            using (var stream = new MemoryStream())
            {
                Append(stream, GetSerialNumberBytes(logFile));
                Append(stream, GetSeparatorBytes(8));

                Append(stream, GetFirmwareBytes(logFile));
                Append(stream, GetSeparatorBytes(6));

                // Leaving these blocks out is what makes the reader fall back to MCU3201 and
                // GERMAN.
                if (logFile.Generation != Generation.REV1)
                {
                    Append(stream, GetLanguageBytes(logFile));
                    Append(stream, GetSeparatorBytes(6));

                    Append(stream, GetMcuBytes(logFile));
                    Append(stream, GetSeparatorBytes(6));
                }

                File.WriteAllBytes(filePath, stream.ToArray());
            }
        }

        /// <summary>
        /// The serial number gets an 8-byte block. A longer UTF-8 encoding throws
        /// ArgumentException, and a shorter one is padded with zeros, which the reader also treats
        /// as delimiters.
        /// </summary>
        private static byte[] GetSerialNumberBytes(PenLogFile logFile)
        {
            var serialNumberBytes = new byte[8];
            var writtenBytes = Encoding.UTF8.GetBytes(logFile.SerialNumber);
            if (writtenBytes.Length > serialNumberBytes.Length)
            {
                throw new ArgumentException($"Cannot write serialNumber={logFile.SerialNumber} into log file.");
            }
            Array.Copy(writtenBytes, serialNumberBytes, writtenBytes.Length);
            return serialNumberBytes;
        }

        private static byte[] GetFirmwareBytes(PenLogFile logFile)
        {
            var firmwareBytes = new byte[10];
            var writtenBytes = Encoding.UTF8.GetBytes(logFile.FirmwareDescriptor);
            if (writtenBytes.Length > firmwareBytes.Length)
            {
                throw new ArgumentException($"Cannot write firmwareDescriptor={logFile.FirmwareDescriptor} into log file.");
            }
            Array.Copy(writtenBytes, firmwareBytes, writtenBytes.Length);
            return firmwareBytes;
        }

        /// <summary>
        /// Mirrors the reader's mapping: ITALIAN becomes "ITALIA", and UNINITIALIZED becomes "PRE"
        /// or "3PRE", which the reader turns back into UNINITIALIZED when Enum.TryParse rejects it.
        /// All language words share a 10-byte limit.
        /// </summary>
        private static byte[] GetLanguageBytes(PenLogFile logFile)
        {
            var languageBytes = new byte[10];
            string languageString;
            if (logFile.Language == Language.ITALIAN)
            {
                languageString = "ITALIA";
            }
            else if (logFile.Language == Language.UNINITIALIZED)
            {
                // REV11 needs the "3" at the beginning
                if (logFile.Generation == Generation.REV11)
                {
                    languageString = "3PRE";
                }
                else
                {
                    languageString = "PRE";
                }
            }
            else
            {
                languageString = logFile.Language.ToString();
            }

            var writtenBytes = Encoding.UTF8.GetBytes(languageString);
            if (writtenBytes.Length > languageBytes.Length)
            {
                throw new ArgumentException($"Cannot write language={logFile.Language} into log file.");
            }
            Array.Copy(writtenBytes, languageBytes, writtenBytes.Length);
            return languageBytes;
        }

        /// <summary>
        /// The MCU string uses the same 10-byte, zero-padded block as firmware and language.
        /// </summary>
        private static byte[] GetMcuBytes(PenLogFile logFile)
        {
            var mcuBytes = new byte[10];
            var writtenBytes = Encoding.UTF8.GetBytes(logFile.Mcu);
            if (writtenBytes.Length > mcuBytes.Length)
            {
                throw new ArgumentException($"Cannot write mcu={logFile.Mcu} into log file.");
            }
            Array.Copy(writtenBytes, mcuBytes, writtenBytes.Length);
            return mcuBytes;
        }

        /// <summary>
        /// Since the reader treats every 0xFF as a delimiter, the run length changes only the
        /// spacing between blocks, not how they parse.
        /// </summary>
        private static byte[] GetSeparatorBytes(int paddingAmount)
        {
            var separator = new byte[paddingAmount];
            for (var i = 0; i < separator.Length; i++)
            {
                separator[i] = 0xFF;
            }
            return separator;
        }

        private static void Append(MemoryStream stream, byte value)
        {
            Append(stream, new [] {value});
        }
        
        private static void Append(MemoryStream stream, byte[] values)
        {
            stream.Write(values, 0, values.Length);
        }
    }
}
