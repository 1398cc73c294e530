using UnityEngine;
using Xunit;

public class StartTests : GameTest {
  [Fact]
  public void StartLoadsTextToolsAndTheLogo() {
    Start();
    Assert.Equal("Schlüssel", Tools.Registered()["01_key"].localizedName);
    Assert.Equal(110, Tools.Registered().Count);
    Assert.Equal(new[] { "PellaRaLogo" }, levels.ToArray());
    Type("addtool 01_key");
    Assert.Contains("adding 01_key to inventory", log);
    Assert.True(Tools.Have("01_key"));
  }
}
