/*
 * Narrows a base list of audio products by category, series and age, then sorts the result.
 * Callers set UniversalSet and call DefineTokens before GetFilteredSet, since the tokens decide
 * which filter values mean "no filtering". Each stage builds a new list from the previous one, so
 * the base list itself is never reordered or changed. An empty or null base list gives an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer {
  public class AudioScreenFilterer {
    #region consts/types
    #endregion

    #region fields
    private List<AudioProduct> _universalSet;

    /// <summary>
    /// Sentinel values compared with the filter arguments; a match means that filter keeps every
    /// product.
    /// </summary>
    private string _allCategoriesToken;
    private string _boughtCategoryToken;
    private string _allSeriesToken;
    private int _allAgesToken;
    #endregion

    #region props
    public List<AudioProduct> UniversalSet {
      get {
        return _universalSet;
      }
      set {
        _universalSet = value;
      }
    }

    /// <summary>
    /// Replaces only the all-categories token; the other tokens still come from DefineTokens.
    /// </summary>
    public string LocalizedAllCategory {
      set {
        _allCategoriesToken = value;
      }
    }
    #endregion

    public void DefineTokens(string allCategoriesToken, string boughtCategoryToken, string allSeriesToken, int allAgesToken) {
      _allCategoriesToken = allCategoriesToken;
      _boughtCategoryToken = boughtCategoryToken;
      _allSeriesToken = allSeriesToken;
      _allAgesToken = allAgesToken;
    }

    /// <summary>
    /// The stages run in a fixed order: category, series, age, then sort. Each stage takes the
    /// previous stage's output.
    /// </summary>
    public List<AudioProduct> GetFilteredSet(string categoryFilter, string seriesFilter, int ageFilter, ProductSortingKind sorting, List<AudioContentLicense> licenses) {
      FilterByCategory(_universalSet, licenses, categoryFilter, out var byCategory);
      FilterBySeries(byCategory, seriesFilter, out var bySeries);
      FilterByAge(bySeries, ageFilter, out var byAge);
      Sort(ref byAge, sorting);

      return byAge;
    }

    private void FilterByCategory(List<AudioProduct> setToFilter, List<AudioContentLicense> licenses, string targetCategory, out List<AudioProduct> result) {
      if (setToFilter == null || setToFilter.Count == 0) {
        result = new List<AudioProduct>();
        return;
      }

      // Tokens are compared by string value, so they must equal the category labels the caller
      // passes in.
      if (targetCategory == _allCategoriesToken) {
        result = new List<AudioProduct>(setToFilter);
      } else if (targetCategory == _boughtCategoryToken) {
        // Keeps a product if any license lists it as its content; a null license list keeps
        // nothing.
        result = licenses == null ? new List<AudioProduct>() : setToFilter.Where(x => licenses.Select((license) => license.Content).Contains(x)).ToList();
      } else {
        result = setToFilter.Where(x => {
          return x.Categories.Contains(targetCategory);
        }).ToList();
      }
    }

    private void FilterBySeries(List<AudioProduct> setToFilter, string targetSeries, out List<AudioProduct> result) {
      if (setToFilter == null || setToFilter.Count == 0) {
        result = new List<AudioProduct>();
        return;
      }

      if (targetSeries == _allSeriesToken) {
        result = new List<AudioProduct>(setToFilter);
      } else {
        result = setToFilter.Where(x => x.Series == targetSeries).ToList();
      }
    }

    private void FilterByAge(List<AudioProduct> setToFilter, int filter, out List<AudioProduct> result) {
      if (setToFilter == null || setToFilter.Count == 0) {
        result = new List<AudioProduct>();
        return;
      }

      // -1 from AudioScreen means all ages.
      if (filter == _allAgesToken) {
        result = new List<AudioProduct>(setToFilter);
        return;
      }

      result = new List<AudioProduct>();
      for (var i = 0; i < setToFilter.Count; i++) {
        var audio = setToFilter[i];
        // Both bounds are inclusive: age 4 keeps products with AgeFrom 3 and AgeTo 6, and also
        // products whose range ends exactly at 4.
        if (IsInRange(filter, audio.AgeFrom, audio.AgeTo)) {
          result.Add(audio);
        }
      }
    }

    private void Sort(ref List<AudioProduct> setToSort, ProductSortingKind sortingKind) {
      if (setToSort == null || setToSort.Count == 0) {
        return;
      }

      // Sorting kinds other than Newest and Alphabetical keep the order produced by the filters.
      switch (sortingKind) {
        case ProductSortingKind.Newest:
          SortNewestDescending(ref setToSort);
          break;
        case ProductSortingKind.Alphabetical:
          SortAlphabetical(ref setToSort);
          break;
      }
    }

    private void SortNewestDescending(ref List<AudioProduct> setToSort) {
      // Release dates are compared as epoch milliseconds; products released at the same moment are
      // ordered by Id, descending.
      setToSort = setToSort.OrderByDescending(x => DateTimeHelper.ToEpochMillis(x.ReleaseDate)).ThenByDescending(x => x.Id).ToList();
    }

    private void SortAlphabetical(ref List<AudioProduct> setToSort) {
      var splitString = '®'.ToString() + " ";
      // Sorts by the text after the last "® " in the name, so "Brand® Story" sorts as "Story".
      // Names without that marker sort by the full name.
      setToSort = setToSort.OrderBy(x => x.Name.Split(new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries).Last()).ToList();
    }

    private void SortPriceAscending(ref List<AudioProduct> setToSort) {
      setToSort.Sort(SortByAscendingPrice);
    }

    private int SortByAscendingPrice(AudioProduct product1, AudioProduct product2) {
      // Removes every non-digit before parsing, so "12,99 €" becomes 1299.
      var product1Price = int.Parse(Regex.Replace(product1.Price, "[^0-9]", ""));
      var product2Price = int.Parse(Regex.Replace(product2.Price, "[^0-9]", ""));

      if (product1Price > product2Price) {
        return 1;
      }
      return -1;
    }

    private void SortPriceDescending(ref List<AudioProduct> setToSort) {
      setToSort.Sort(SortByDescendingPrice);
    }

    private int SortByDescendingPrice(AudioProduct product1, AudioProduct product2) {
      var product1Price = int.Parse(Regex.Replace(product1.Price, "[^0-9]", ""));
      var product2Price = int.Parse(Regex.Replace(product2.Price, "[^0-9]", ""));

      if (product1Price > product2Price) {
        return -1;
      } else if (product1Price < product2Price) {
        return 1;
      }
      return -1;
    }

    /// <summary>
    /// Inclusive on both ends.
    /// </summary>
    private bool IsInRange(int value, int min, int max) {
      return value >= min && value <= max;
    }
  }
}
