namespace LevelEditor
{
    /// <summary>
    /// class for test the level
    /// </summary>
    public class TestLevelInfo
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="packageName">tern pack to play</param>
        /// <param name="levelIndex">index of level want to play</param>
        public TestLevelInfo(string packageName, int levelIndex)
        {
            // Stored as given; neither value is checked here, so callers must pass an existing
            // pack name and a level index within that pack.
            PackageName = packageName;
            LevelIndex = levelIndex;
        }


        #region [PROPERTY]

        /// <summary>
        /// tern package name to use
        /// </summary>
        public string PackageName { get; private set; }


        /// <summary>
        /// index of level want to play the game
        /// </summary>
        public int LevelIndex { get; private set; }

        #endregion
    }
}
