/*
 * Declares a fixed catalog of assembly names, some referenced directly and others supplied by
 * packages, with each package listing the assemblies it brings. AllReferences joins the two into
 * one sequence: the direct names first, then the assemblies from the packages. Both lists are
 * built once in static initializers and handed out as read-only collections. The nested types only
 * carry names and expose no way to change them after construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melreza.WebStore.Extensibility.Common
{
    public static class MelrezaReferences
    {
        /// <summary>
        /// Holds one assembly name, fixed at construction. It does not override Equals or
        /// GetHashCode, so two instances with the same name count as different wherever default
        /// equality is used, as in AllReferences.
        /// </summary>
        public class AssemblyReference
        {
            private readonly string _referenceName;

            public string ReferenceName
            {
                get { return _referenceName; }
            }

            public AssemblyReference(string referenceName)
            {
                _referenceName = referenceName;
            }
        }

        /// <summary>
        /// Pairs a package ID with the assemblies that package supplies. The ID and the assembly
        /// names need not match, as DotNetZip supplies Ionic.Zip, so code that needs assembly names
        /// must read PackagesAssemblies rather than PackageId.
        /// </summary>
        public class PackageReference
        {
            private readonly string _packageId;

            /// <summary>
            /// Stored as given, without a copy, so the sequence a caller passes in is the one
            /// enumerated later.
            /// </summary>
            private readonly IEnumerable<AssemblyReference> _packagesAssemblies;

            public string PackageId
            {
                get { return _packageId; }
            }

            public IEnumerable<AssemblyReference> PackagesAssemblies
            {
                get { return _packagesAssemblies; }
            } 

            /// <summary>
            /// Neither argument is checked. A null packagesAssemblies is stored as is and only
            /// fails when AllReferences flattens it, because SelectMany throws on a null inner
            /// sequence during enumeration.
            /// </summary>
            public PackageReference(string packageId, IEnumerable<AssemblyReference> packagesAssemblies)
            {
                _packageId = packageId;
                _packagesAssemblies = packagesAssemblies;
            }
        }

        /// <summary>
        /// Rebuilt on every access and evaluated lazily, so the Union runs only when the result is
        /// enumerated. With the current lists it yields 17 names: the seven direct ones first, then
        /// the ten package assemblies in package order. For example, Ionic.Zip from DotNetZip comes
        /// before the four assemblies of the SignalR package.
        /// </summary>
        public static IEnumerable<AssemblyReference> AllReferences
        {
            get
            {
                // Union drops only repeats under default equality, which for AssemblyReference
                // means the same instance. Every entry here is a separate object, so no name would
                // be removed even if two lists named the same assembly.
                return AssemblyReferences.Union(PackageReferences.SelectMany(o => o.PackagesAssemblies));
            }
        }

        /// <summary>
        /// Seven directly referenced assemblies. AsReadOnly wraps the list, so callers cannot add
        /// or remove entries through the returned sequence; the wrapper rejects changes even when
        /// it is cast to IList.
        /// </summary>
        public static readonly IEnumerable<AssemblyReference> AssemblyReferences = new List<AssemblyReference>
                                                                                        {
                                                                                            new AssemblyReference("Melreza.Common"),
                                                                                            new AssemblyReference("Melreza.WebStore.Data"),
                                                                                            new AssemblyReference("Melreza.WebStore.Data.Burst"),
                                                                                            new AssemblyReference("Melreza.WebStore.Runtime"),
                                                                                            new AssemblyReference("Melreza.WebStore.Runtime.Web"),
                                                                                            new AssemblyReference("Melreza.WebStore.Admin"),
                                                                                            new AssemblyReference("Melreza.WebStore.Admin.Web")
                                                                                        }.AsReadOnly();

        /// <summary>
        /// Six packages supplying ten assemblies in total. A package may bring several assemblies,
        /// as Microsoft.AspNet.SignalR.Core lists four and EntityFramework lists two. The order
        /// here sets the order of the package assemblies in AllReferences.
        /// </summary>
        public static readonly IEnumerable<PackageReference> PackageReferences = new List<PackageReference>
                                                                                {
                                                                                    new PackageReference("AutoFac",
                                                                                                         new[]
                                                                                                         {
                                                                                                             new AssemblyReference
                                                                                                             ("AutoFac")
                                                                                                         }),
                                                                                    new PackageReference("Castle.Core",
                                                                                                         new[]
                                                                                                         {
                                                                                                             new AssemblyReference
                                                                                                             ("Castle.Core")
                                                                                                         }),
                                                                                    new PackageReference("DotNetZip",
                                                                                                         new[]
                                                                                                         {
                                                                                                             new AssemblyReference
                                                                                                             ("Ionic.Zip")
                                                                                                         }),
                                                                                    new PackageReference(
                                                                                        "Microsoft.AspNet.SignalR.Core",
                                                                                        new[]
                                                                                        {
                                                                                            new AssemblyReference(
                                                                                            "Microsoft.AspNet.SignalR.Core"),
                                                                                            new AssemblyReference(
                                                                                            "Microsoft.Owin"),
                                                                                            new AssemblyReference(
                                                                                            "Microsoft.Owin.Security"),
                                                                                            new AssemblyReference("Owin")
                                                                                        }),
                                                                                    new PackageReference(
                                                                                        "Newtonsoft.Json",
                                                                                        new[]
                                                                                        {
                                                                                            new AssemblyReference(
                                                                                            "Newtonsoft.Json")
                                                                                        }),
                                                                                    new PackageReference("EntityFramework",
                                                                                                         new[]
                                                                                                         {
                                                                                                             new AssemblyReference
                                                                                                             ("EntityFramework"),
                                                                                                             new AssemblyReference
                                                                                                             ("EntityFramework.SqlServer")
                                                                                                         })
                                                                                }.AsReadOnly();
    }
}
