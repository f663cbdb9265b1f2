/*
 * Holds an empty Model class and a token-with-expiry response shape.
 */
namespace GalleNo
{
    internal class Model
    {
    }

    public class TokenResponse
    {
        public string Token { get; set; }
        public string LicenseExpiryDate { get; set; }
    }
}
