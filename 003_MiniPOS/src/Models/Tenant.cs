/*
 * Describes a tenant by id, name, Pib and availability; DemoTenant returns a demo tenant with
 * fixed values.
 */
namespace MiniPOS.Models
{
    public class Tenant
    {
        public Tenant()
        {
        }

        public Tenant(string id, string name, bool isAvailable, string pib = null)
        {
            Id = id;
            Name = name;
            IsAvailable = isAvailable;
            // A null, empty or whitespace pib leaves Pib unset, so it stays null rather than
            // holding blank text.
            if (!string.IsNullOrWhiteSpace(pib))
            {
                Pib = pib;
            }
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Pib { get; set; }

        public bool IsAvailable { get; set; }

        /// <summary>
        /// Each call builds a new Tenant instance with the same fixed values.
        /// </summary>
        public static Tenant DemoTenant()
        {
            return new Tenant("1d9a1ae0-5399-6341-045a-39f9574b61ef", "Demo", true, "02400529");
        }

    }
}
