/*
 * Normalizes a product name for indexing: removes the ® keyword, then unifies puzzle spellings,
 * then replaces ß.
 */
namespace Garroza.Tiptoi.UILayer
{
    public static class ProductIndexNameModification
    {
        public static string GetModified(string name)
        {
            // The modifier instances are null until SearchStringModifiers.Wake has run.
            name = SearchStringModifiers.RemoveTiptoiModifier.Apply(name);
            name = SearchStringModifiers.PuzzleModifier.Apply(name);
            name = SearchStringModifiers.EszettModifier.Apply(name);

            return name;
        }
    }
}
