/*
 * Narrows and orders a product list for the catalog screen: GetFilteredSet filters UniversalSet by
 * category, then by age, then sorts the result. A category equal to LocalizedAllCategories and an
 * age equal to the value given to Wake count as no filter, so both have to be set before
 * filtering. Every step builds a new list, so UniversalSet keeps its contents and order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer
{
    public class CatalogScreenFilterer
    {
        #region LOGIC

        private List<Product> _universalSet;
        private string _localizedAllCategories;
        private int _allAges;

        public List<Product> UniversalSet
        {
            get => _universalSet;
            set => _universalSet = value;
        }

        public string LocalizedAllCategories
        {
            set => _localizedAllCategories = value;
        }


        public void Wake(int allAges)
        {
            _allAges = allAges;
        }


        #region SORTING

        /// <summary>
        /// A null or empty UniversalSet yields an empty list, and each later step passes that empty
        /// list through.
        /// </summary>
        public List<Product> GetFilteredSet(string categoryFilter, int ageFilter, ProductSortingKind sorting)
        {
            FilterByCategory(_universalSet, categoryFilter, out List<Product> result);
            FilterByAge(result, ageFilter, out result);
            Sort(ref result, sorting);

            return result;
        }

        private void FilterByCategory(List<Product> setToFilter, string filter, out List<Product> result)
        {
            if (setToFilter == null || setToFilter.Count == 0)
            {
                result = new List<Product>();
                return;
            }

            // The "all" label copies the set unchanged; any other value is matched exactly against
            // each product's category list.
            if (filter == _localizedAllCategories)
            {
                result = new List<Product>(setToFilter);
                return;
            }

            result = setToFilter.Where(x => x.Categories.Contains(filter)).ToList();
        }

        private void FilterByAge(List<Product> setToFilter, int filter, out List<Product> result)
        {
            if (setToFilter == null || setToFilter.Count == 0)
            {
                result = new List<Product>();
                return;
            }

            // The all-ages value copies the set; any other age keeps the products whose age range
            // includes it.
            if (filter == _allAges)
            {
                result = new List<Product>(setToFilter);
                return;
            }

            result = new List<Product>();

            for (int i = 0; i < setToFilter.Count; i++)
            {
                Product product = setToFilter[i];

                if (IsInRange(filter, product.AgeFrom, product.AgeTo))
                {
                    result.Add(product);
                }
            }
        }

        /// <summary>
        /// Only Newest and Alphabetical reorder the list; any other kind keeps the incoming order.
        /// </summary>
        private void Sort(ref List<Product> setToSort, ProductSortingKind sortingKind)
        {
            if (setToSort == null || setToSort.Count == 0)
            {
                return;
            }

            switch (sortingKind)
            {
                case ProductSortingKind.Newest:
                    SortByNewest(ref setToSort);
                    break;
                case ProductSortingKind.Alphabetical:
                    SortAlphabetical(ref setToSort);
                    break;
            }
        }

        /// <summary>
        /// Latest release date first, with ties broken by Id in descending order.
        /// </summary>
        private void SortByNewest(ref List<Product> setToSort)
        {
            List<Product> sorted = setToSort
                .OrderByDescending(x => DateTimeHelper.ToEpochMillis(x.ReleaseDate))
                .ThenByDescending(x => x.Id)
                .ToList();

            setToSort = sorted;
        }

        private void SortAlphabetical(ref List<Product> setToSort)
        {
            // Names are sorted by the text after the last "® " separator, so "Brand® Game" sorts
            // as "Game"; a name without the separator sorts by its full text.
            string splitString = '®'.ToString() + " ";

            List<Product> sorted = setToSort
                .OrderBy(x => x.Name.Split(new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries).Last())
                .ToList();

            setToSort = sorted;
        }

        #endregion SORTING

        #endregion LOGIC


        /// <summary>
        /// Inclusive at both ends: age 8 matches a product for ages 4 to 8.
        /// </summary>
        private bool IsInRange(int value, int min, int max) => (value >= min && value <= max);
    }
}
