/*
 * Builds a license from a server skeleton by resolving its content id against the locally loaded
 * catalog. The license keeps the resolved AudioProduct rather than the raw id, so a catalog must
 * be loaded before FromSkeleton is called. An unknown product yields an empty Optional instead of
 * a license, and ToString turns an instance back into JSON.
 */
using System;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.API;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class AudioContentLicense : JsonSerializable<AudioContentLicense>
    {
        [SerializeField] private string _id;
        [SerializeField] private AudioProduct _content;
        [SerializeField] private string _userId;
        [SerializeField] private string _penSerialNumber;

        public static Optional<AudioContentLicense> FromSkeleton(AudioContentLicenseSkeleton skeleton)
        {
            // Fails fast with InvalidOperationException when no catalog is loaded, instead of
            // returning an empty result that would look like an unknown product.
            if (!UnitySingleton<ManagerService>.Instance.Catalog.IsPresent)
                throw new InvalidOperationException(
                    "No local catalog present. Call 'IManagerService.LoadCatalog' first.");
            
            Optional<AudioContentLicense> audioProperty = Optional<AudioContentLicense>.Empty();
            Catalog catalog = UnitySingleton<ManagerService>.Instance.Catalog.Get();
            
            // An unknown contentId is only logged and leads to Optional.Empty rather than an
            // exception.
            if (catalog.FindAudioProductById(skeleton.contentId).IsPresent)
                audioProperty = Optional<AudioContentLicense>.Of(new AudioContentLicense
                {
                    _id = skeleton.id,
                    _content = catalog.FindAudioProductById(skeleton.contentId).Get(),
                    _userId = skeleton.userId,
                    _penSerialNumber = skeleton.penSerialNumber
                });
            else
                Debug.Log("No audio product for contentId=" + skeleton.contentId + " found in catalog.");

            return audioProperty;
        }

        public override string ToString()
        {
            return ToJson();
        }

        public string Id => _id;
        public AudioProduct Content => _content;
        public string UserId => _userId;
        /// <summary>
        /// A null serial number becomes an empty Optional instead of a null string.
        /// </summary>
        public Optional<string> PenSerialNumber => Optional<string>.OfNullable(_penSerialNumber);
    }
}
