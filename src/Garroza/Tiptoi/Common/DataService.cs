/*
 * Singleton holding persistent application state. Each setting and token, and the catalog, is a
 * DataServiceProperty bound to a persister. Keys are the full type name plus a suffix, and the
 * catalog is stored as a JSON file. DeleteLocalDataOnBackendChange wipes every property, the
 * catalog file and the cached media folders when the backend URL differs from the stored one.
 * OnApplicationQuit decides what outlives the session: the user token only when the user is to be
 * remembered, while Config is deleted.
 */
using System;
using System.IO;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using TiptoiLib.Common.DataService;
using TiptoiLib.Common.DataService.Persistence.PlayerPrefs;
using Garroza.Tiptoi.API;
using UnityEngine;
using IoFile = System.IO.File;

namespace Garroza.Tiptoi.Common
{
    public class DataService : UnitySingleton<DataService>
    {
        /// <summary>
        /// Produces keys such as "Garroza.Tiptoi.Common.DataService.API.SessionId", tied to this
        /// class's full name.
        /// </summary>
        private static readonly string _prefix = typeof(DataService).FullName + ".";
        private static readonly string _previousBackendUrlKey = _prefix + "API.BackendURL";
        private static readonly string _languageKey = _prefix + "Business.Language";
        private static readonly string _configKey = _prefix + "Business.Config";
        private static readonly string _sessionIdKey = _prefix + "API.SessionId";
        private static readonly string _clientTokenKey = _prefix + "API.ClientToken";
        private static readonly string _userTokenKey = _prefix + "API.UserToken";
        private static readonly string _rememberUserKey = _prefix + "API.RememberUser";
        private static readonly string _loggedInBeforeKey = _prefix + "API.LoggedInBefore";
        private static string CatalogFilePath => Application.persistentDataPath + Path.DirectorySeparatorChar + "catalog";

        /// <summary>
        /// The properties stay null until this runs; base.Awake first registers this instance as
        /// the singleton or destroys a duplicate's GameObject.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            SessionId = new DataServiceProperty<String>(new StringPersister(_sessionIdKey));
            ClientToken = new DataServiceProperty<ClientToken>(new JsonPersister<ClientToken>(_clientTokenKey));
            UserToken = new DataServiceProperty<UserToken>(new JsonPersister<UserToken>(_userTokenKey));
            RememberUser = new DataServiceProperty<bool>(new BoolPersister(_rememberUserKey));
            Language = new DataServiceProperty<Language>(new EnumPersister<Language>(_languageKey));
            Config = new DataServiceProperty<BusinessLayer.Config>(new JsonPersister<BusinessLayer.Config>(_configKey));
            LoggedInBefore = new DataServiceProperty<bool>(new BoolPersister(_loggedInBeforeKey));
            PreviousBackendUrl = new DataServiceProperty<string>(new StringPersister(_previousBackendUrlKey));
            // Uses the file-based JsonPersister instead of the PlayerPrefs ones, with the catalog
            // file path as its key.
            Catalog = new DataServiceProperty<BusinessLayer.Catalog>(new TiptoiLib.Common.DataService.Persistence.File.JsonPersister<BusinessLayer.Catalog>(CatalogFilePath));
        }

        /// <summary>
        /// Clears the properties and their stored copies, then the media folders, then the catalog
        /// file itself.
        /// </summary>
        private void DeleteAll()
        {
            SetAllPropertiesEmptyAndDelete();
            DeleteAllPersistedFolders();
            if(IoFile.Exists(CatalogFilePath)) 
                IoFile.Delete(CatalogFilePath);
        }

        private void SetAllPropertiesEmptyAndDelete()
        {
            SessionId.SetEmptyAndDelete();
            ClientToken.SetEmptyAndDelete();
            UserToken.SetEmptyAndDelete();
            RememberUser.SetEmptyAndDelete();
            Language.SetEmptyAndDelete();
            Config.SetEmptyAndDelete();
            LoggedInBefore.SetEmptyAndDelete();
            PreviousBackendUrl.SetEmptyAndDelete();
            Catalog.SetEmptyAndDelete();
        }
        
        /// <summary>
        /// Folder names are relative to persistentDataPath; audio_files is the folder AudioFile
        /// downloads into.
        /// </summary>
        private static void DeleteAllPersistedFolders()
        {
            DeleteFolder("images");
            DeleteFolder("game_files");
            DeleteFolder("audio_files");
            DeleteFolder("index");
        }

        private static void DeleteFolder(string folder)
        {
            string path = Application.persistentDataPath + "/" + folder;
            // Deletes recursively and skips folders that do not exist.
            if(Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public void DeleteLocalDataOnBackendChange(string backendUrl)
        {
            // No URL is stored on first start, so the first call also wipes local data.
            if(HasBackendChanged(backendUrl))
            {
                DeleteAll();
                // Must follow DeleteAll, which also empties PreviousBackendUrl; in the reverse
                // order the new URL would be lost and the next start would wipe again.
                PreviousBackendUrl.SetAndSave(backendUrl);
            }
        }
        
        private bool HasBackendChanged(string currentBackendUrl)
        {
            if (!PreviousBackendUrl.HasValue)
                return true;
            
            return !PreviousBackendUrl.Get().Equals(currentBackendUrl);
        }

        private void OnApplicationQuit()
        {
            SessionId.SaveIfPresent();
            ClientToken.SaveIfPresent();
            RememberUser.SaveIfPresent();
            Language.SaveIfPresent();

            // The user token is saved here only when RememberUser holds true.
            if(UserToken.HasValue && RememberUser.HasValue && RememberUser.Get())
                UserToken.Save();

            // Config is emptied and deleted on quit instead of saved; LoggedInBefore,
            // PreviousBackendUrl and Catalog are not handled here.
            Config.SetEmptyAndDelete();
        }

        public DataServiceProperty<string> SessionId { get; private set; }
        public DataServiceProperty<ClientToken> ClientToken { get; private set; }
        public DataServiceProperty<UserToken> UserToken { get; private set; }
        public DataServiceProperty<bool> RememberUser { get; private set; }
        public DataServiceProperty<Language> Language { get; private set; }
        public DataServiceProperty<Config> Config { get; private set; }
        public DataServiceProperty<Catalog> Catalog { get; private set; }
        public DataServiceProperty<bool> LoggedInBefore { get; private set; }
        private DataServiceProperty<string> PreviousBackendUrl { get; set; }
    }
}
