/*
 * Checks that the combined reference list includes names from both kinds of reference and matches
 * their total size.
 */
using System.Linq;
using Xunit;

namespace Melreza.WebStore.Extensibility.Common.Tests
{
    public class MelrezaReferencesTests
    {
        [Fact]
        public void AllReferencesHoldAssemblyAndPackageAssemblies()
        {
            string[] names = MelrezaReferences.AllReferences.Select(r => r.ReferenceName).ToArray();

            Assert.Contains("Melreza.WebStore.Runtime", names);
            Assert.Contains("Ionic.Zip", names);
            Assert.Contains("EntityFramework.SqlServer", names);
            // The count equality means AllReferences holds exactly one entry per plain assembly
            // reference plus one per assembly of each package.
            Assert.Equal(MelrezaReferences.AssemblyReferences.Count()
                         + MelrezaReferences.PackageReferences.Sum(p => p.PackagesAssemblies.Count()), names.Length);
        }
    }
}
