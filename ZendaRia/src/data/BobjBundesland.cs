/*
 * Fixed table of three Bundesland entries, each with a name, a base Url and a ServiceUrl derived
 * by appending "/katalog/services"; getBundesland maps a stored name back to its entry.
 */
namespace ZendaRia.data
{
    public class BobjBundesland
    {


        public static BobjBundesland[] bundeslaender = {
            new BobjBundesland("Brandenburg", "https://state-one.example"),
            new BobjBundesland("Thüringen", "https://state-two.example"),
            new BobjBundesland("Hamburg", "https://state-three.example")
        };

        public string Name { get; set; }

        public string Url { get; set; }

        public string ServiceUrl { get; set; }

        public BobjBundesland(string name, string url) {
            this.Name = name;
            this.Url = url;
            this.ServiceUrl = url + "/katalog/services";
        }

        /// <summary>
        /// Case-sensitive linear match on Name; unknown or null names give null.
        /// </summary>
        public static BobjBundesland getBundesland(string name)
        {
            foreach(BobjBundesland bl in bundeslaender)
            {
                if (bl.Name == name)
                {
                    return bl;
                }
            }
            return null;
           
        }
    }
}
