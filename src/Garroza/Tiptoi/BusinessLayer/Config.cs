/*
 * Holds the server configuration: the manager download, the firmware list, the catalog's
 * modification time and the minimum manager version. FromSkeleton builds the nested objects
 * through their own FromSkeleton methods and drops firmware entries that failed to parse. The
 * catalog time is parsed to UTC both at construction and after a JSON load, falling back to the
 * current time when the string cannot be parsed.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class Config : JsonSerializable<Config>
    {
        [SerializeField] private Manager _manager;
        [SerializeField] private List<Firmware> _firmwares;
        [SerializeField] private string _catalogModifiedAt;
        [SerializeField] private string _minManagerVersion;
        private DateTime _catalogModifiedAtDeserialized = DateTime.MinValue;

        public static Config FromSkeleton(ConfigSkeleton skeleton) {
            var config = new Config {
                _manager = Manager.FromSkeleton(skeleton.manager),
                _firmwares = BuildFirmwaresFrom(skeleton),
                _catalogModifiedAt = skeleton.catalogModifiedAt,
                _minManagerVersion = skeleton.minManagerVersion,
            };

            config._catalogModifiedAtDeserialized = ConvertTimeStringToDateTime(config._catalogModifiedAt);

            return config;
        }

        private static List<Firmware> BuildFirmwaresFrom(ConfigSkeleton skeleton) {
            // Firmware.FromSkeleton returns null for entries it cannot parse; filtering them out
            // keeps nulls away from FindFirmware.
            return skeleton.firmware.Select(Firmware.FromSkeleton).Where(firmware => firmware != null).ToList();
        }

        public override void CalculatePostSerializationValues() {
            base.CalculatePostSerializationValues();
            _catalogModifiedAtDeserialized = ConvertTimeStringToDateTime(_catalogModifiedAt);
        }

        private static DateTime ConvertTimeStringToDateTime(string timeString) {
            DateTime dateTime;
            try {
                dateTime = DateTime.Parse(timeString);
                dateTime = dateTime.ToUniversalTime();
            } catch (Exception) {
                // Any parse failure, a null string included, gives UtcNow instead of an exception.
                dateTime = DateTime.UtcNow;
            }
            return dateTime;
        }

        public Optional<Firmware> FindFirmware(Generation generation, int version) {
            // The first firmware matching both generation and version, or an empty Optional.
            return Optional<Firmware>.OfNullable(_firmwares.Find(f => f.PenGeneration.Equals(generation) && f.Version == version));
        }

        public Manager Manager => _manager;

        public List<Firmware> Firmwares => _firmwares;

        public DateTime CatalogModifiedAt {
            get {
                if (_catalogModifiedAtDeserialized == DateTime.MinValue) {
                    // Reached only while the value is still MinValue; this parse has no fallback,
                    // so a malformed string throws here.
                    _catalogModifiedAtDeserialized = DateTime.Parse(_catalogModifiedAt).ToUniversalTime();
                }
                return _catalogModifiedAtDeserialized;
            }
            set => _catalogModifiedAtDeserialized = value;
        }

        public string MinManagerVersion => _minManagerVersion;
    }
}
