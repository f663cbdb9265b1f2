/*
 * A login panel that posts the entered email, license key and a hashed machine ID as JSON to a
 * login server. It then uses the returned bearer token to call a protected endpoint. A successful
 * login stores the license expiry in LicExpiryDate and updates lblStatus. HTTP failures show in
 * lblStatus and in a message box, and any exception during the exchange is caught and shown in
 * lblStatus.
 */
using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;



using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GalleNo;


namespace PridaVex
{
    /// <summary>
    /// UCLoginWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCLoginWindow : UserControl
    {

        /// <summary>
        /// Set only after a login that returns a non-empty token; until then it stays null.
        /// </summary>
        public string LicExpiryDate { get; private set; }

        public UCLoginWindow()
        {
            InitializeComponent();
        }

        
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string email = txtEmail.Text.Trim();
            string key = txtLicense.Text.Trim();
            // Computed before the fields are validated, so it runs even when a field is empty.
            string mid = GenerateMachineID.GetHashedMachineId();


            // Trim has already reduced whitespace-only input to empty, so either check rejects it.
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(key))
            {
                System.Windows.MessageBox.Show(
                    "Enter both Email and License Key",  // 메시지
                    "Missing Information",               // 제목
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }

            try
            {
                // A new client is created for each click and disposed at the end of the using
                // block; the base address comes from the environment variable when it is set,
                // otherwise from the fixed default.
                using (var client = new HttpClient
                {
                    // GARNEREX_LOGIN_SERVER points the login at another server, such as a local one.
                    BaseAddress = new Uri(Environment.GetEnvironmentVariable("GARNEREX_LOGIN_SERVER") ?? "http://203.0.113.10:5003/")
                })
                {
                    // The license key is sent under the name Password; Json.NET serializes these
                    // three property names exactly as written.
                    var payload = new
                    {
                        Email = email,
                        Password = key,
                        MachineId = mid
                    };

                    var json = JsonConvert.SerializeObject(payload);
                    Console.WriteLine("JSON sent");

                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    // The leading slash resolves the path against the root of BaseAddress.
                    var response = await client.PostAsync("/login", content);
                    var responseString = await response.Content.ReadAsStringAsync();

                    Console.WriteLine($"resp code:{(int)response.StatusCode} {response.StatusCode}");

                    if (response.IsSuccessStatusCode)
                    {

                        // An empty or "null" body deserializes to null, and reading Token then
                        // throws, which the outer catch reports.
                        var tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(responseString);
                        if (!string.IsNullOrEmpty(tokenResponse.Token))
                        {
                            LicExpiryDate = tokenResponse.LicenseExpiryDate;
                            lblStatus.Content = "✅ Login Successful";
                            lblStatus.Foreground = Brushes.Blue;

                            // The bearer header is set only on this client instance, so it is gone
                            // once the client is disposed.
                            client.DefaultRequestHeaders.Authorization =
                                new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", tokenResponse.Token);

                            // Access protected endpoint
                            var protectedRes = await client.GetAsync("/api/protectdata/protected");
                            // A failure here only shows a message; the status already reads
                            // successful and LicExpiryDate keeps its new value.
                            if (protectedRes.IsSuccessStatusCode)
                            {
                                var result = await protectedRes.Content.ReadAsStringAsync();
                                System.Windows.MessageBox.Show("Success: " + result);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("Failed to access protected data: " + protectedRes.StatusCode);
                            }
                        }
                        else
                        {
                            lblStatus.Content = "❌ Login failed.";
                            lblStatus.Foreground = Brushes.Red;
                        }
                    }
                    else
                    {

                        // The raw response body goes into the status label.
                        lblStatus.Content = $"❌ Login Failed: {responseString}";
                        lblStatus.Foreground = Brushes.Red;
                        System.Windows.MessageBox.Show("Login failed: " + response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches network errors, timeouts and JSON errors alike and shows the exception
                // message in the status label.
                lblStatus.Content = $"⚠️ Error: {ex.Message}";
                lblStatus.Foreground = Brushes.OrangeRed;
            }
        }
    }
}
