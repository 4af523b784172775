/*
 * Checks through reflection that each public static Icon or Bitmap property of ResoureMgr returns
 * an object of its declared type, so a null resource fails the test. Exactly 22 such properties
 * must exist. The assembly attribute here turns off parallel runs for every test in the assembly.
 */
using System.Drawing;
using System.Reflection;
using SolvoRio.VPN.Tools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolvoRio.VPN.Client.Tests
{
    public class ResoureMgrTests
    {
        [Fact]
        public void EveryIconAndPictureIsInTheResourceFile()
        {
            int found = 0;
            foreach (PropertyInfo property in typeof(ResoureMgr).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (property.PropertyType != typeof(Icon) && property.PropertyType != typeof(Bitmap))
                    continue;
                Assert.IsType(property.PropertyType, property.GetValue(null));
                found++;
            }
            Assert.Equal(22, found);
        }
    }
}
