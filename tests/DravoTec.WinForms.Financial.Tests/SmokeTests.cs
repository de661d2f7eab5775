using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void Builds()
		{
			Assert.True(true);
		}
	}
}
