namespace MiniPOS.Models
{
    /// <summary>
    /// The signed-in user, read from the claims of the access token.
    /// </summary>
    public class User
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string TenantId { get; set; }
        public string[] Roles { get; set; }
    }
}
