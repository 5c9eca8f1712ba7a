/*
 * Five named options, numbered from zero in declaration order, PrimaryKey first.
 */
namespace Lucene.Unity
{
    public enum IndexOptions
    {
        PrimaryKey,
        IndexTextAndStore,
        IndexTerms,
        IndexTermsAndStore,
        StoreOnly,
    }
}
