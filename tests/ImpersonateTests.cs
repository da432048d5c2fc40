using System.Security.Principal;
using Xunit;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Utilities.Base.Native;

[CollectionDefinition("Impersonation", DisableParallelization = true)]
public class ImpersonationCollection
{
}

/// <summary>
/// Impersonation switches the whole process's effective user, so these tests run alone. They
/// need root, as the README says; the passwords are in App.config.
/// </summary>
[Collection("Impersonation")]
public class ImpersonateTests
{
	[Fact]
	public void ProcessRunsAsTheLocalAccountUntilUndone()
	{
		string self = WindowsIdentity.GetCurrent().Name;

		var context = Impersonate.User("nobody");
		string during = WindowsIdentity.GetCurrent().Name;
		Impersonate.UndoImpersonate(context);

		Assert.Equal("nobody", during);
		Assert.Equal(self, WindowsIdentity.GetCurrent().Name);
	}

	[Fact]
	public void NoStoredPasswordGivesNullAndAFailedLogonThrows()
	{
		Assert.Null(ImpersonateAs.AsRestrictedUser());
		var failed = Assert.Throws<FailException>(() => ImpersonateAs.AsAdminUser());
		Assert.EndsWith("PMWAdminUser, due to error code : 1326", failed.Message);
	}
}
