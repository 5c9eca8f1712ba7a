/*
 * A static holder for one shared instance of each string modifier, used by the index name and
 * series normalizers and by the indexer. Every property stays null until Wake runs, so Wake must
 * precede any indexing. Calling Wake again replaces every instance, which also discards their
 * cached replacer lists.
 */
namespace Garroza.Tiptoi.UILayer
{
    public static class SearchStringModifiers
    {
        #region modifier instances
        public static RemoveBadCharactersModifier RemoveBadCharactersModifier
        {
            get;
            private set;
        }
        public static RemoveTiptoiModifier RemoveTiptoiModifier
        {
            get;
            private set;
        }
        public static PuzzleModifier PuzzleModifier
        {
            get;
            private set;
        }
        public static EszettModifier EszettModifier
        {
            get;
            private set;
        }
        public static CollapseSpacesModifier CollapseSpacesModifier
        {
            get;
            private set;
        }
        #endregion

        #region instantiation
        /// <summary>
        /// Creates fresh instances. Each subclass of StringModifier builds its replacers lazily on
        /// its first Apply.
        /// </summary>
        public static void Wake()
        {
            RemoveBadCharactersModifier = new RemoveBadCharactersModifier();
            RemoveTiptoiModifier = new RemoveTiptoiModifier();
            PuzzleModifier = new PuzzleModifier();
            EszettModifier = new EszettModifier();
            CollapseSpacesModifier = new CollapseSpacesModifier();
        }
        #endregion
    }
}
