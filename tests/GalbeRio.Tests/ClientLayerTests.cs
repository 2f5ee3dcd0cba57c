/*
 * Calls the client layer directly, without screens, against the fixture's stub server. The token
 * request goes through CustomHttpClient and the account lookup through EmployeeService, and the
 * fixture is used only to read its request log.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Services;
using GalbeRio.Common.Models;
using Xunit;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class ClientLayerTests
    {
        readonly AppFixture _app;

        public ClientLayerTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Builds the password-grant form body that the token endpoint reads.
        /// </summary>
        static StringContent Credentials(string user, string password)
        {
            return new StringContent($"grant_type=password&username={user}&password={password}");
        }

        [Fact]
        public async Task TokenEndpointGivesTokenForGoodUserAndValidationErrorForWrongPassword()
        {
            var url = AppSettingsManager.Instance.AppSettings.BaseEndpoint + "/token";

            // Good credentials give a non-empty access token and the role "Employee".
            var token = await CustomHttpClient.Instance().CustomPostAsync<AuthenticationModel>(url, Credentials("employee@example.test", "employee123"));
            Assert.False(string.IsNullOrEmpty(token.Access_Token));
            Assert.Equal("Employee", token.Role);

            // A wrong password surfaces as ApiValidationException, whose message carries the
            // server's error text.
            var error = await Assert.ThrowsAsync<ApiValidationException>(() =>
                CustomHttpClient.Instance().CustomPostAsync<AuthenticationModel>(url, Credentials("employee@example.test", "wrong")));
            Assert.Contains("The user name or password is incorrect.", error.Message);
        }

        [Fact]
        public async Task EmployeeAccountInfoIsBuiltFromTheServersData()
        {
            // Person id 101 resolves to employee 201 of company 12 in the served data.
            var employee = await new EmployeeService().GetEmployeeAccountInfo(101);

            Assert.Equal(201, employee.EmployeeID);
            Assert.Equal(12, employee.CompanyID);
            Assert.Contains(_app.Requests(), r => r.Method == "GET" && r.Path == "/api/v1/employee/accountInfoByPersonIdv2");
        }
    }
}
