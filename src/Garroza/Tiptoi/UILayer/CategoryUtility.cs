/*
 * Maps a fixed set of product category kinds to their localized display names and a custom display
 * order, and uses those names to answer category questions about products. Init or Localize builds
 * a dictionary keyed by each lowercased localized name, holding the kind, its name and its sorting
 * index. GetCustomSortedCatalogIntersection reads that dictionary, so one of them must run first,
 * and again after a language change, because the keys are localized text. The membership checks
 * for products and audio products look up localized names directly and do not use the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    public static class CategoryUtility
    {

        #region custom fields
        /// <summary>
        /// Null until CreateCategoryCustomizations runs. Each key is ToCustomizationKey of a kind's
        /// localized name, so two kinds with the same localized text would share one key.
        /// </summary>
        private static Dictionary<string, ProductCategoryCustomization> _customizationByCategory;
        #endregion

        #region public methods
        public static void Init()
        {
            Localize();
        }

        public static void Localize()
        {
            CreateCategoryCustomizations();
        }

        private static void CreateCategoryCustomizations()
        {
            // Only these kinds get entries, so a kind left out here is never returned by
            // GetCustomSortedCatalogIntersection, even when the catalog lists it.
            var categoryKinds = new List<ProductCategoryKind>
            {
                ProductCategoryKind.Book,
                ProductCategoryKind.Game,
                ProductCategoryKind.Create,
                ProductCategoryKind.Puzzle,
                ProductCategoryKind.Starterset,
                ProductCategoryKind.Token,
                ProductCategoryKind.Gameworld,
                ProductCategoryKind.Globe,
                ProductCategoryKind.AdventCalendar,
                ProductCategoryKind.Sticker,
            }; 
            
            _customizationByCategory = new Dictionary<string, ProductCategoryCustomization>();

            for (int i = 0; i < categoryKinds.Count; i++)
            {
                var categoryKind = categoryKinds[i];
                var customization = GetCustomization(categoryKind);
                // Dictionary.Add throws ArgumentException if two kinds lowercase to the same
                // localized name. The rebuild then stops part-way, and the new, incomplete
                // dictionary is already assigned.
                _customizationByCategory.Add(ToCustomizationKey(customization.LocalizedCategory), customization);    
            }
        }

        private static ProductCategoryCustomization GetCustomization(ProductCategoryKind kind)
        {
            return new ProductCategoryCustomization(kind,
                GetLocalizedCategory(kind),
                GetCustomSortingIndex(kind));
        }

        /// <summary>
        /// Returns the catalog's category names that match a known kind, in the custom order.
        /// Matching ignores case and keeps the catalog's own spelling. Example: if Book localizes
        /// to "Books" and Puzzle to "Puzzles", the input ["Puzzles", "Toys", "books"] gives
        /// ["books", "Puzzles"], because their sorting indices are 0 and 3.
        /// </summary>
        public static List<string> GetCustomSortedCatalogIntersection(List<string> catalogCategories)
        {
            List<string> result = new List<string>();

            GetIntersection(catalogCategories,
                    _customizationByCategory.Values.Select(x => x.LocalizedCategory).ToList())
                .ForEach(category =>
                {
                    // Checks again with the exact dictionary key, so the OrderBy lookup below only
                    // receives names that exist as keys.
                    if (_customizationByCategory.ContainsKey(ToCustomizationKey(category)))
                    {
                        result.Add(category);    
                    }
                });
            // OrderBy is stable, so duplicate names with equal indices keep their catalog order.
            result = result.OrderBy(x => _customizationByCategory[ToCustomizationKey(x)].SortingIndex).ToList();

            return result;
        }

        public static int GetCustomSortingIndex(ProductCategoryKind kind)
        {
            switch (kind)
            {
                case ProductCategoryKind.Book:
                    return 0;
                case ProductCategoryKind.Game:
                    return 1;
                case ProductCategoryKind.Globe:
                    return 2;
                case ProductCategoryKind.Puzzle:
                    return 3;
                case ProductCategoryKind.Sticker:
                    return 4;
                case ProductCategoryKind.Create:
                    return 5;
                case ProductCategoryKind.Starterset:
                    return 6;
                case ProductCategoryKind.AdventCalendar:
                    return 7;
                case ProductCategoryKind.Token:
                    return 8;
                case ProductCategoryKind.Gameworld:
                    return 9;
                // Kinds without a case get -1, which would sort them ahead of Book.
                default:
                    return -1;
            }
        }
        
        /// <summary>
        /// True when any of the product's categories equals the kind's current localized name,
        /// ignoring case. This uses LocalizationManager rather than the customization map, so it
        /// works before Init.
        /// </summary>
        public static bool ProductIsOfCategory(Product product, ProductCategoryKind kind)
        {
            return product.Categories.Contains(GetLocalizedCategory(kind), StringComparer.InvariantCultureIgnoreCase);
        }

        public static bool AudioProductIsOfCategory(AudioProduct audio, ProductCategoryKind kind)
        {
            return audio.Categories.Contains(GetLocalizedCategory(kind), StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The result depends on the current language of LocalizationManager.
        /// </summary>
        private static string GetLocalizedCategory(ProductCategoryKind kind)
        {
            String locKey = "";
            switch (kind)
            {
                case ProductCategoryKind.Game:
                    locKey = "product_category_games";
                    break;
                case ProductCategoryKind.Book:
                    locKey = "product_category_books";
                    break;
                case ProductCategoryKind.Create:
                    locKey = "product_category_create";
                    break;
                case ProductCategoryKind.Puzzle:
                    locKey = "product_category_puzzles";
                    break;
                case ProductCategoryKind.Starterset:
                    locKey = "product_category_startersets";
                    break;
                case ProductCategoryKind.Token:
                    locKey = "product_category_tokens";
                    break;
                case ProductCategoryKind.Gameworld:
                    locKey = "product_category_gameworlds";
                    break;
                case ProductCategoryKind.Globe:
                    locKey = "product_category_globes";
                    break;
                case ProductCategoryKind.AdventCalendar:
                    locKey = "product_category_adventcalendars";
                    break;
                case ProductCategoryKind.Sticker:
                    locKey = "product_category_stickers";
                    break;
            }

            return LocalizationManager.Instance.Get(locKey);
        }

        /// <summary>
        /// Lowercases with the current culture. It is used both to store and to look up dictionary
        /// keys, so both sides must go through it.
        /// </summary>
        private static string ToCustomizationKey(string category)
        {
            return category.ToLower();
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Keeps targetList's order and duplicates, and retains only the items found in
        /// listToIntersect under invariant-culture, case-insensitive comparison.
        /// </summary>
        private static List<string> GetIntersection(List<string> targetList, List<string> listToIntersect)
        {
            return targetList.Where(x => listToIntersect.Contains(x, StringComparer.InvariantCultureIgnoreCase)).ToList();
        }

        /// <summary>
        /// Items of targetList with no case-insensitive match in listToExclude, in their original
        /// order.
        /// </summary>
        public static List<string> GetExclusion(List<string> targetList, List<string> listToExclude)
        {
            return targetList.Where(x => !listToExclude.Contains(x, StringComparer.InvariantCultureIgnoreCase)).ToList();
        }
        #endregion
    }
}
