using LitJson;

namespace Table
{
	namespace Emblem
	{
        /// <summary>
        /// Emblem entry from the server table.
        /// </summary>
        public class Data
        {
            public int id;
            public string title;
            public string imagePath;
            public bool keep;
        }
	}
}
