using System;
using System.Collections.Generic;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
	/// <summary>
	/// Represents the Stock Status of a Product, containing the availability (if it can be bought
	/// in a real-life-store) as well as the prices.
	/// </summary>
	[Serializable]
	public class ProductStockStatus
	{
		/// <summary>
		/// Wire values from the API; they must match the server strings exactly.
		/// </summary>
		private const string AvailableValue = "AVAILABLE";
		private const string FewAvailableValue = "FEW_AVAILABLE";
		private const string UnavailableValue = "UNAVAILABLE";
		private const string LocalOnlyValue = "LOCAL_ONLY";
		private const string UnknownValue = "UNKNOWN";

		[SerializeField] private string _productId;
		[SerializeField] private Dictionary<PriceLocale, string> _prices;
		[SerializeField] private string _availabilityDescription;
		[SerializeField] private ProductAvailability _availability;

		public string ProductId
		{
			get
			{
				return _productId;
			}
		}

		public Optional<string> PriceDE
		{
			get
			{
				// The indexer throws KeyNotFoundException if the key is missing. FromSkeleton
				// always adds all three keys, with empty prices stored as null.
				return Optional<string>.OfNullable(_prices[PriceLocale.GERMANY]);
			}
		}

		public Optional<string> PriceAT
		{
			get
			{
				return Optional<string>.OfNullable(_prices[PriceLocale.AUSTRIA]);
			}
		}

		public Optional<string> PriceCH
		{
			get
			{
				return Optional<string>.OfNullable(_prices[PriceLocale.SWITZERLAND]);
			}
		}

        /// <summary>
        /// <br>All prices of the related Product with their respective Locales as the keys.</br>
        /// </summary>
        public Dictionary<PriceLocale, string> Prices
		{
			get
			{
				return _prices;
			}
		}

		public string AvailabilityDescription
		{
			get
			{
				return _availabilityDescription;
			}
		}

		public ProductAvailability Availability
		{
			get
			{
				return _availability;
			}
		}

		/// <summary>
		/// Creates a ProductStockStatus from a <see cref="ProductStockStatusSkeleton"/> received from the API.
		/// </summary>
		/// <param name="skeleton">Skeleton to create from.</param>
		/// <returns>The ProductStockStatus, containing the skeleton data.</returns>
		public static ProductStockStatus FromSkeleton(ProductStockStatusSkeleton skeleton)
		{
			ProductAvailability availability;
			switch (skeleton.availability)
			{
				case AvailableValue:
					availability = ProductAvailability.AVAILABLE;
					break;

				case FewAvailableValue:
					availability = ProductAvailability.FEW_AVAILABLE;
					break;

				case UnavailableValue:
					availability = ProductAvailability.UNAVAILABLE;
					break;
                
				case LocalOnlyValue:
                    availability = ProductAvailability.LOCAL_ONLY;
                    break;

				// Any unrecognized availability string maps to UNKNOWN instead of failing.
				default:
				case UnknownValue:
					availability = ProductAvailability.UNKNOWN;
					break;
			}

			var result = new ProductStockStatus
			{
				_productId = skeleton.productId,
				_availabilityDescription = skeleton.availabilityDescription,
				_availability = availability,
				_prices = new Dictionary<PriceLocale, string>
				{
					{
						PriceLocale.GERMANY,
						(string.IsNullOrEmpty(skeleton.price) != true) ? skeleton.price : null
					},
					{
						PriceLocale.AUSTRIA,
						(string.IsNullOrEmpty(skeleton.priceAT) != true) ? skeleton.priceAT : null
					},
					{
						PriceLocale.SWITZERLAND,
						(string.IsNullOrEmpty(skeleton.priceCH) != true) ? skeleton.priceCH : null
					}
				}
			};
			return result;
		}
	}
}
