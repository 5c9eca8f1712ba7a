/*
 * Snapshot of a pen's state: serial number, firmware, generation, language, installed products and
 * storage figures, turned into JSON through JsonSerializable. Two static tables list the languages
 * each hardware generation accepts and the generations that can take audio products.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess
{
    public class PenInfo : JsonSerializable<PenInfo>
    {
        /// <summary>
        /// Indexing a generation that is not listed throws KeyNotFoundException; REV11 is the only
        /// entry without German.
        /// </summary>
        public static readonly Dictionary<Generation, List<Language>> LanguageCompatibilty =
            new Dictionary<Generation, List<Language>>
            {
                {Generation.REV1, new List<Language> {Language.GERMAN}},
                {Generation.REV2, new List<Language> {Language.GERMAN, Language.FRENCH, Language.DUTCH, Language.ITALIAN}},
                {Generation.REV3, new List<Language> {Language.GERMAN, Language.FRENCH, Language.DUTCH, Language.ITALIAN, Language.RUSSIA}},
                {Generation.REV4, new List<Language> {Language.GERMAN, Language.FRENCH, Language.DUTCH, Language.ITALIAN, Language.RUSSIA}},
                {Generation.REV11, new List<Language> {Language.FRENCH, Language.DUTCH}},
                {Generation.REV5, new List<Language> {Language.GERMAN, Language.FRENCH, Language.DUTCH, Language.ITALIAN, Language.RUSSIA}},
                {Generation.REV6, new List<Language> {Language.GERMAN}},
                {Generation.REV7, new List<Language> {Language.GERMAN}},
                {Generation.REV8, new List<Language> {Language.GERMAN}},
                {Generation.REV9, new List<Language> {Language.GERMAN}},
                {Generation.REV10, new List<Language> {Language.GERMAN}},
                {Generation.REV12, new List<Language> {Language.GERMAN}}
            };

        /// <summary>
        /// REV5 and REV6 are the only generations listed here.
        /// </summary>
        public static readonly List<Generation> AudioSupportedGenerations = new List<Generation>
        {
            Generation.REV5,
            Generation.REV6
        };

        public string serialNumber;
        public string firmwareDescriptor;
        public int firmwareVersion;
        public string mcu;
        public Generation generation;
        public Language language;
        public List<string> installedProducts;
        public Dictionary<string, string> productVersions;
        public List<string> installedAudioProducts;
        public int numberOfRecordings;
        public int freeSpace;
        public int usedSpace;
        public bool isInitialized;

        /// <summary>
        /// Left out of JSON and starts as an empty Optional.
        /// </summary>
        [NonSerialized]
        public Optional<int> preMarkedProduct = Optional<int>.Empty();
    }
}
