/*
 * Exposes one cloud-preference string as a static property backed by a single shared CloudString
 * field.
 */
using Trollpants.CloudOnce.CloudPrefs;

namespace Trollpants.CloudOnce
{
    public static class CloudVariables
    {

        private static readonly CloudString s_gameData = new CloudString("GameData", PersistenceType.Latest, "0");
        /// <summary>
        /// Reads and writes pass straight through to s_gameData; this class keeps no separate copy.
        /// </summary>
        public static string GameData
        {
            get { return s_gameData.Value; }
            set { s_gameData.Value = value; }
        }



    }
}
