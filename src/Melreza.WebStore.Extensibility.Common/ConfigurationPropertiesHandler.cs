/*
 * Keeps configuration properties in two stores: the MSBuild project's own properties, reached
 * through a lazily created Project, and an in-memory map of flavor properties that round-trips
 * through an XML fragment. Callers load the fragment, read and write values through PropertyValue
 * and Persist, and then save the fragment back. Writes to the flavor map set a dirty flag, which
 * loading clears and saving can clear. Calls that name no store go to the flavor map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Build.Evaluation;

namespace Melreza.WebStore.Extensibility.Common
{
    public class ConfigurationPropertiesHandler
    {
        public enum PropertyStore
        {
            BuildProperty,
            FlavorProperty
        }

        /// <summary>
        /// Its Value is read only when a call targets BuildProperty, so code that uses only flavor
        /// properties never creates the Project.
        /// </summary>
        private Lazy<Project> _workingProject;

        private Dictionary<string, string> _flavorProperties;
        /// <summary>
        /// Set only by Persist when it changes a flavor value. It stays set until a load, or a save
        /// asked to clear it.
        /// </summary>
        private bool _isFlavorPropertiesDirty;

        private Project WorkingProject { get { return _workingProject.Value; } }

        public bool IsFlavorPropertiesDirty { get { return _isFlavorPropertiesDirty; } }
        public PropertyStore DefaultPropertyStore { get; set; }

        public ConfigurationPropertiesHandler(Lazy<Project> workingProjectLazy)
        {
            DefaultPropertyStore = PropertyStore.FlavorProperty;
            _flavorProperties = new Dictionary<string, string>();
            _workingProject = workingProjectLazy;
        }

        /// <summary>
        /// Replaces the whole map and clears the dirty flag. Each child element of the fragment
        /// becomes one entry, keyed by element name, with its inner markup as the value. The new
        /// map is assigned before parsing, so malformed XML leaves an empty map, and two children
        /// with the same name make Add throw.
        /// </summary>
        public void LoadFlavorProperties(string xmlFragment)
        {
            _isFlavorPropertiesDirty = false;
            _flavorProperties = new Dictionary<string, string>();

            XmlDocument inputXmlDocument = new XmlDocument();
            // Wrapping the fragment in one element lets several sibling elements parse, since
            // InnerXml needs a single parent.
            XmlElement inputXmlElement = inputXmlDocument.CreateElement(GetType().Name);
            inputXmlElement.InnerXml = xmlFragment;

            foreach (XmlNode node in inputXmlElement.SelectNodes("*"))
            {
                _flavorProperties.Add(node.Name, node.InnerXml);
            }

            return;
        }

        /// <summary>
        /// Writes each entry as a child of a wrapper named after this type, but only the children
        /// reach the output, as indented markup with no XML declaration. Keys must be valid XML
        /// names and values must be well-formed markup, or element creation or InnerXml throws.
        /// </summary>
        public void SaveFlavorProperties(out string xmlFragment, bool clearIsDirty)
        {
            XmlDocument outputXmlDocument = new XmlDocument();
            XmlNode outputXmlElement = outputXmlDocument.CreateElement(GetType().Name);

            foreach (KeyValuePair<string, string> property in _flavorProperties)
            {
                XmlNode xmlNode = outputXmlDocument.CreateElement(property.Key);
                xmlNode.InnerXml = property.Value;
                outputXmlElement.AppendChild(xmlNode);
            }

            using (StringWriter writer = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
                using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings))
                {
                    outputXmlElement.WriteContentTo(xmlWriter);
                }
                writer.Flush();
                xmlFragment = writer.ToString();
            }

            if (clearIsDirty)
            {
                _isFlavorPropertiesDirty = false;
            }
        }

        public void Persist(string propertyName, string propertyValue)
        {
            Persist(propertyName, propertyValue, DefaultPropertyStore);
        }

        public void Persist(string propertyName, string propertyValue, PropertyStore propertyStore)
        {
            // Equal values return early, so the dirty flag and the project stay untouched. A
            // missing flavor key reads as an empty string, so persisting "" for an absent key adds
            // no entry.
            if (PropertyValue(propertyName, propertyStore) == propertyValue)
            {
                return;
            }
            switch (propertyStore)
            {
                case PropertyStore.BuildProperty:
                    WorkingProject.SetProperty(propertyName, propertyValue);
                    break;
                case PropertyStore.FlavorProperty:
                    _flavorProperties[propertyName] = propertyValue;
                    _isFlavorPropertiesDirty = true;
                    break;
            }
            return;
        }

        public String PropertyValue(string propertyName)
        {
            return PropertyValue(propertyName, DefaultPropertyStore);
        }

        public String PropertyValue(string propertyName, PropertyStore propertyStore)
        {
            switch (propertyStore)
            {
                case PropertyStore.BuildProperty:
                    return WorkingProject.GetPropertyValue(propertyName);

                case PropertyStore.FlavorProperty:
                    // An absent key reads as an empty string rather than null, which is also what
                    // the early-return check in Persist compares against.
                    if (_flavorProperties.ContainsKey(propertyName))
                        return _flavorProperties[propertyName];
                    else
                        return string.Empty;

                default:
                    return string.Empty;
            }
        }
    }
}
