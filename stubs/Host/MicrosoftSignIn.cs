// Stand-in of the Microsoft account sign-in on the device (what MSAL's interactive sign-in would
// show): device.json's "microsoftAccount" {"username", "token"} is the account the user signs in
// with; a device without one stands for a sign-in the user cancels. The signed-in account is kept
// in data/microsoft_signin.json, as MSAL keeps its token cache, so it survives a restart.
using System.Text.Json.Nodes;
using Android.Stub;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Microsoft.Identity.Client;

namespace LauncherHost
{
    public sealed class MicrosoftSignIn : IMicrosoftSignIn
    {
        sealed class Account : IAccount
        {
            public string Username { get; init; }
            public string Environment => "login.microsoftonline.com";
            public AccountId HomeAccountId => new AccountId(Username + ".home", Username, "home");
        }

        static string StateFile => Device.PathOf("data", "microsoft_signin.json");

        static string SignedInUser => File.Exists(StateFile) ? (string)JsonNode.Parse(File.ReadAllText(StateFile))?["username"] : null;

        public Task<IAccount> GetAccountAsync()
        {
            string user = SignedInUser;
            return Task.FromResult<IAccount>(user == null ? null : new Account { Username = user });
        }

        public Task<string> GetTokenAsync(bool interactive)
        {
            string user = (string)Device.Setting("microsoftAccount", "username");
            string token = (string)Device.Setting("microsoftAccount", "token");
            if (SignedInUser != null && SignedInUser == user)
                return Task.FromResult(token);
            if (!interactive)
                return Task.FromResult<string>(null);
            if (user == null || token == null)
            {
                Device.Send("signin", "Microsoft account: cancelled");
                return Task.FromResult<string>(null);
            }
            File.WriteAllText(StateFile, new JsonObject { ["username"] = user }.ToJsonString());
            Device.Send("signin", "Microsoft account: " + user);
            return Task.FromResult(token);
        }

        public Task SignOutAsync()
        {
            File.Delete(StateFile);
            return Task.CompletedTask;
        }
    }
}
