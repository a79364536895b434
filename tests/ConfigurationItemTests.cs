/*
 * Checks ConfigurationItemViewModel against FakeEngine. Reading a variable formats it through the
 * engine, strips the surrounding quotes and writes the result back. Setting Value writes straight
 * to the variable. A missing variable is neither formatted nor created.
 */
using Wix.Jallavex.Setup.UI.ViewModels;
using Xunit;

namespace Wix.Jallavex.Setup.UI.Tests
{
    public class ConfigurationItemTests
    {
        [Fact]
        public void ValueIsFormattedUnquotedAndWrittenBack()
        {
            var engine = new FakeEngine();
            engine.Variables["Root"] = @"C:\Data";
            // The stored value is quoted and contains [Root]. Expecting C:\Data\Services therefore
            // shows that both the substitution and the quote removal happened.
            engine.Variables["ServicesDataFolder"] = "\"[Root]\\Services\"";
            var item = new ConfigurationItemViewModel(engine.CreateBootstrapper(), "Data folder", "ServicesDataFolder");

            Assert.Equal(@"C:\Data\Services", item.Value);
            Assert.Equal(@"C:\Data\Services", engine.Variables["ServicesDataFolder"]);

            item.Value = @"D:\Services";
            Assert.Equal(@"D:\Services", engine.Variables["ServicesDataFolder"]);
        }

        [Fact]
        public void MissingVariableReadsAsNullAndIsNotFormatted()
        {
            var engine = new FakeEngine();
            var item = new ConfigurationItemViewModel(engine.CreateBootstrapper(), "Data folder", "ServicesDataFolder");

            Assert.Null(item.Value);
            Assert.Empty(engine.Formatted);
            Assert.False(engine.Variables.ContainsKey("ServicesDataFolder"));
        }
    }
}
