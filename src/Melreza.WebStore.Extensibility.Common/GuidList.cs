using System;

namespace Melreza.WebStore.Extensibility.Common
{
    /// <summary>
    /// List of GUIDs used in the extensibility for project factory.
    /// </summary>
    public static class GuidList
    {
        /// <summary>
        /// Must stay equal to the Guid below. The const string form can be used in attribute
        /// arguments, where a Guid cannot.
        /// </summary>
        public const string guidMelreza_ProjectFactoryString = "471EC4BB-E47E-4229-A789-D1F5F83B52D4";
        public static readonly Guid guidMelreza_ProjectFactory = new Guid(guidMelreza_ProjectFactoryString);
    }
}
