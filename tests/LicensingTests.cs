using System;
using System.IO;
using Melsarex.Common;
using Melsarex.Licensing;
using Xunit;

namespace Melsarex.Tests
{
    public class LicensingTests : IDisposable
    {
        private readonly string m_path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

        public void Dispose()
        {
            File.Delete(m_path);
        }

        private LicenseManager Check(out bool? valid)
        {
            bool? result = null;
            var manager = new LicenseManager("ParticitooSkype", m_path);
            manager.LicenseEvent += (s, e) => result = e.IsValid;
            manager.CheckValid();
            valid = result;
            return manager;
        }

        [Fact]
        public void GeneratedLicenceIsValidAndGivesItsFields()
        {
            var product = new LicenseGenerator().GetProductByProductCode("ParticitooSkype");
            File.WriteAllText(m_path, new LicenseGenerator().GenerateLicense(product) + "\n");

            bool? valid;
            var manager = Check(out valid);

            Assert.True(valid);
            Assert.Equal("3.0", manager.GetProperty("VERSION"));
            Assert.Equal(product.EndDate.Ticks.ToString(), manager.GetProperty("ENDDATE"));
            Assert.Equal("1", manager.GetProperty("MAXUSERS"));
            Assert.Equal("10", manager.GetProperty("REMOTE_USERS"));
            Assert.Equal("", manager.GetProperty("OWNER"));
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("expired")]
        [InlineData("other product")]
        [InlineData("no licence")]
        public void InvalidLicenceIsReported(string kind)
        {
            var generator = new LicenseGenerator();
            var product = generator.GetProductByProductCode(kind == "other product" ? "TeamPlayer3Lite" : "ParticitooSkype");
            if (kind == "expired") product.EndDate = DateTime.Now.AddDays(-1);
            if (kind == "no licence") File.WriteAllText(m_path, "VERSION=3.0;ENDDATE=" + DateTime.MaxValue.Ticks);
            else if (kind != "missing") File.WriteAllText(m_path, generator.GenerateLicense(product));

            bool? valid;
            var manager = Check(out valid);

            Assert.False(valid);
            Assert.Null(manager.GetProperty("ENDDATE"));
        }
    }
}
