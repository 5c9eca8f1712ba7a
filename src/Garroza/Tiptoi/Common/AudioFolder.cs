namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// Pen folder an audio product goes to: songs/ or stories/.
    /// </summary>
    public enum AudioFolder
    {
        SONGS,
        STORIES
    }
}
