namespace ArtistAssistant.Sdk.Tests;

// PluginStringExtension can't be constructed off Windows (MarkupExtension activates a WinRT object), so its lookup is
// tested through the registry call it makes with its own type's assembly.
public class PluginStringRegistryTests
{
    private sealed class Strings(string prefix) : IPluginStrings
    {
        public string Get(string key) => prefix + key;
    }

    [Fact]
    public void A_key_is_looked_up_in_the_strings_registered_for_that_assembly_only()
    {
        PluginStringRegistry.Register(typeof(PluginStringRegistryTests).Assembly, new Strings("notes:"));

        Assert.Equal("notes:Title", PluginStringRegistry.Get(typeof(PluginStringRegistryTests).Assembly, "Title"));
        Assert.Equal("[Title]", PluginStringRegistry.Get(typeof(PluginStringRegistry).Assembly, "Title"));
    }

    [Fact]
    public void Registering_an_assembly_again_replaces_its_strings()
    {
        PluginStringRegistry.Register(typeof(PluginStringRegistryTests).Assembly, new Strings("old:"));
        PluginStringRegistry.Register(typeof(PluginStringRegistryTests).Assembly, new Strings("new:"));

        Assert.Equal("new:Title", PluginStringRegistry.Get(typeof(PluginStringRegistryTests).Assembly, "Title"));
    }
}
