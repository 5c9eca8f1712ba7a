/*
 * Normalizes a series for indexing by removing the ® keyword only.
 */
namespace Garroza.Tiptoi.UILayer
{
    public static class ProductIndexSeriesModification
    {
        public static string GetModified(string series)
        {
            series = SearchStringModifiers.RemoveTiptoiModifier.Apply(series);

            return series;
        }
    }
}
