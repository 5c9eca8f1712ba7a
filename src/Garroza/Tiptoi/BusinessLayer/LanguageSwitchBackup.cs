/*
 * Keeps one JSON snapshot of the config and catalog in static fields, so a language switch can be
 * undone. Fetch takes the snapshot and refuses while another is held. Apply deserializes both,
 * saves them through DataService, pushes the catalog to CatalogManager and then clears. Either
 * Clear or Apply must run before the next Fetch.
 */
using System;
using TiptoiLib.Common;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer;
using Garroza.Tiptoi.API;

namespace Garroza.Tiptoi.BusinessLayer
{
    public static class LanguageSwitchBackup
    {
        /// <summary>
        /// True from Fetch until Clear; it guards both Fetch and Apply.
        /// </summary>
        public static bool HasBackup { get; private set; }
        private static string _configJson;
        private static string _catalogJson;

        public static void Fetch(Config config, Catalog catalog)
        {
            if (HasBackup)
            {
                throw new InvalidOperationException("Cannot switch language before ongoing procedure has been resolved.");
            }
            HasBackup = true;
            _configJson = config.ToJson();
            _catalogJson = catalog.ToJson();
        }

        public static void Clear()
        {
            HasBackup = false;
            _configJson = string.Empty;
            _catalogJson = string.Empty;
        }

        public static void Apply()
        {
            if (!HasBackup)
            {
                throw new InvalidOperationException("Cannot apply backup. No backup was found.");
            }

            Config config = JsonSerializableFactory<Config>.FromJson(_configJson);
            Catalog catalog = JsonSerializableFactory<Catalog>.FromJson(_catalogJson);

            DataService.Instance.Config.SetAndSave(config);
            DataService.Instance.Catalog.SetAndSave(catalog);
            CatalogManager.Instance.UpdateCatalog(catalog);

            // Cleared only after both saves and the catalog update succeed, so if any of them
            // throws, the snapshot stays for another Apply.
            Clear();
        }
    }

}
