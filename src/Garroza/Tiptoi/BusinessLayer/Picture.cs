using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
	/// <summary>
	/// A serializable class that represents a picture. Will download automatically, if GetOrLoadImage() is called.
	/// </summary>
	[Serializable]
	public class Picture : JsonSerializable<Picture>, IDownloadableImage
	{
		private const string SearchTagValue = "search";
		private const string ThumbTagValue = "thumb";
		private const string DetailTagValue = "detail";

		/// <summary>
		/// Serialized fields; the parsed date below is not serialized and is rebuilt after loading.
		/// </summary>
		[SerializeField] private List<Tag> _tags;
		[SerializeField] private string _modifiedAt;
		[SerializeField] private string _url;
		[SerializeField] private string _dimension;
		[SerializeField] private string _fileName;
		[SerializeField] private string _fileDirectory;

		private DateTime _modifiedAtDeserialzed;
		public List<Tag> Tags
		{
			get
			{
				return _tags;
			}
		}
		public DateTime ModifiedAt
		{
			get
			{
				// MinValue marks a date that is not parsed yet; a date that really equals MinValue
				// is parsed again on every read.
				if (_modifiedAtDeserialzed == DateTime.MinValue)
				{
					// DateTime.Parse throws FormatException for a malformed or missing modifiedAt
					// value.
					_modifiedAtDeserialzed = DateTime.Parse(_modifiedAt).ToUniversalTime();
				}

				return _modifiedAtDeserialzed;
			}
			set { _modifiedAtDeserialzed = value; }


		}

		public string ImagePath
		{
			get
			{
				// _fileDirectory ends in a slash, so plain concatenation gives a valid path.
				return _fileDirectory + _fileName;
			}
		}

		public string Url
		{
			get
			{
				return _url;
			}
		}

		public string FileName
		{
			get
			{
				return _fileName;
			}
		}

		public string Dimension
		{
			get
			{
				return _dimension;
			}
		}

		public bool IsLocal
		{
			get
			{
				return File.Exists(ImagePath) && IsUpToDate;
			}
		}

		public bool IsUpToDate
		{
			get { return true; }
		}

		/// <summary>
		/// Creates a Picture from a <see cref="PictureSkeleton"/> received from the API.
		/// </summary>
		/// <param name="skeleton">Skeleton to create from.</param>
		/// <returns>The Picture, containing the skeleton data.</returns>
		public static Picture FromSkeleton(PictureSkeleton skeleton)
		{
			var tagTypes = skeleton.tags.Select(tag =>
			{
				switch (tag)
				{
					case SearchTagValue:
						return Tag.SEARCH;
						
					case ThumbTagValue:
						return Tag.THUMB;

					case DetailTagValue:
					default:
						return Tag.DETAIL;
				}
			}).ToList();
			var result = new Picture();
			result._url = skeleton.url;
			result._tags = tagTypes;
			result._dimension = skeleton.dimension;
			result._modifiedAt = skeleton.modifiedAt;
			result._fileName = skeleton.fileName;
			// The path includes the language, so each language keeps its own image cache.
			result._fileDirectory = Application.persistentDataPath + "/images/"
				+ ManagerService.Instance.Language + "/" + skeleton.dimension + "/";
			result._modifiedAtDeserialzed = DateTime.Parse(result._modifiedAt).ToUniversalTime();

			return result;
		}

		/// <summary>
		/// Custom initialization after instance is deserialized.
		/// Inits the modifiedAtDate, as it is not serializable.
		/// </summary>
		public override void CalculatePostSerializationValues()
		{
			base.CalculatePostSerializationValues();

			_modifiedAtDeserialzed = DateTime.Parse(_modifiedAt).ToUniversalTime();
		}

		/// <summary>
		/// Either returns the picture, if already stored locally, or downloads it using the API.
		/// </summary>
		/// <param name="onComplete">Called when the picture was successfully loaded or downloaded.</param>
		/// <param name="onError">Optional. Called when an error occured while loading or downloading.</param>
		/// <param name="onProgress">Optional. Called when progress is made during download.</param>
		public void GetOrLoadImage(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
		{
			if (!IsLocal)
			{
				// Uses the stored _fileDirectory, so the saved file matches ImagePath.
				var directory = _fileDirectory;
				Downloader.Instance.DownloadAndSave(Url, directory, _fileName, complete =>
				{
					
					if (onComplete != null)
					{
						// The completed path is reported as ImagePath, which uses the stored
						// directory.
						onComplete(ImagePath);
					}
				}, onError, onProgress);
			}
			else
			{
				if (onComplete != null)
				{
					onComplete(ImagePath);
				}
			}
		}

		/// <summary>
		/// Deletes the local file corresponding to this Picture.
		/// </summary>
		/// <param name="onComplete">Optional. Called when the file has been deleted or the file did not exist.</param>
		/// <param name="onError">Optional. Called when an error occured while deleting the file.</param>
		/// <param name="onProgress">Optional. Not used.</param>
		public void DeleteLocalFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
		{
			if (File.Exists(ImagePath))
			{
				File.Delete(ImagePath);
			}
			// Completion is reported even if no file existed, so deleting twice is harmless.
			if (onComplete != null)
			{
				onComplete(ImagePath);
			}
		}
	}
}
