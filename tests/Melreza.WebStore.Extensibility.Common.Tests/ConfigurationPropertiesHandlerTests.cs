/*
 * Tests the configuration handler against an empty in-memory MSBuild project. They cover reading a
 * loaded flavor fragment, saving one element per property, round-tripping a fragment, dirty-flag
 * tracking, and routing build properties to the project. Each test receives the Lazy project so
 * that IsValueCreated can prove flavor-only work never creates the project.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Xunit;

namespace Melreza.WebStore.Extensibility.Common.Tests
{
    public class ConfigurationPropertiesHandlerTests
    {
        /// <summary>
        /// The project is created lazily over a blank ProjectRootElement, so nothing touches disk
        /// and creation happens only on first use of Value.
        /// </summary>
        private static ConfigurationPropertiesHandler FlavorHandler(out Lazy<Project> project)
        {
            project = new Lazy<Project>(() => new Project(ProjectRootElement.Create()));
            return new ConfigurationPropertiesHandler(project);
        }

        [Fact]
        public void LoadedFlavorPropertiesAreRead()
        {
            Lazy<Project> project;
            ConfigurationPropertiesHandler handler = FlavorHandler(out project);

            // The newlines and indentation give whitespace between elements, which must not become
            // properties.
            handler.LoadFlavorProperties("\n  <StoreName>Main</StoreName>\n  <Theme>Dark</Theme>\n");

            Assert.Equal("Main", handler.PropertyValue("StoreName"));
            Assert.Equal("Dark", handler.PropertyValue("Theme"));
            // An unknown name yields an empty string, not null.
            Assert.Equal(string.Empty, handler.PropertyValue("Missing"));
            // Checks that the whitespace nodes in the fragment were not stored under their XML
            // node name.
            Assert.Equal(string.Empty, handler.PropertyValue("#whitespace"));
            Assert.False(project.IsValueCreated);
        }

        [Fact]
        public void PersistedFlavorPropertiesAreSavedAsOneElementEach()
        {
            Lazy<Project> project;
            ConfigurationPropertiesHandler handler = FlavorHandler(out project);

            handler.Persist("StoreName", "Main");
            handler.Persist("Theme", "Dark");
            Assert.True(handler.IsFlavorPropertiesDirty);

            string fragment;
            handler.SaveFlavorProperties(out fragment, true);

            // The fragment is a sequence of sibling elements without a single root, so it is
            // wrapped before parsing.
            XElement[] elements = XElement.Parse("<root>" + fragment + "</root>").Elements().ToArray();
            // Element order follows the order of the Persist calls.
            Assert.Equal(new[] { "StoreName", "Theme" }, elements.Select(e => e.Name.LocalName));
            Assert.Equal(new[] { "Main", "Dark" }, elements.Select(e => e.Value));
            Assert.False(handler.IsFlavorPropertiesDirty);
            Assert.False(project.IsValueCreated);
        }

        [Fact]
        public void SavedFragmentLoadsBackIntoNewHandler()
        {
            Lazy<Project> project;
            ConfigurationPropertiesHandler saving = FlavorHandler(out project);
            saving.Persist("A", "1");
            saving.Persist("B", "two");
            saving.Persist("C", "three");
            string fragment;
            saving.SaveFlavorProperties(out fragment, true);

            ConfigurationPropertiesHandler loading = FlavorHandler(out project);
            loading.LoadFlavorProperties(fragment);

            Assert.Equal("1", loading.PropertyValue("A"));
            Assert.Equal("two", loading.PropertyValue("B"));
            Assert.Equal("three", loading.PropertyValue("C"));
        }

        [Fact]
        public void DirtyFlagFollowsChangesLoadsAndSaves()
        {
            Lazy<Project> project;
            ConfigurationPropertiesHandler handler = FlavorHandler(out project);
            handler.LoadFlavorProperties("<Theme>Dark</Theme>");

            // Writing the value that was just loaded leaves the handler clean, so dirtiness tracks
            // real changes.
            handler.Persist("Theme", "Dark");
            Assert.False(handler.IsFlavorPropertiesDirty);

            handler.Persist("Theme", "Light");
            string fragment;
            // With false, saving leaves the dirty flag set.
            handler.SaveFlavorProperties(out fragment, false);
            Assert.True(handler.IsFlavorPropertiesDirty);

            // Loading resets the dirty flag, and the saved fragment brings back the changed value.
            handler.LoadFlavorProperties(fragment);
            Assert.False(handler.IsFlavorPropertiesDirty);
            Assert.Equal("Light", handler.PropertyValue("Theme"));
        }

        [Fact]
        public void BuildPropertiesGoToTheProject()
        {
            Lazy<Project> project;
            ConfigurationPropertiesHandler handler = FlavorHandler(out project);

            // The build store writes straight to the MSBuild project, which forces the lazy
            // project to be created.
            handler.Persist("OutputPath", "bin\\Store", ConfigurationPropertiesHandler.PropertyStore.BuildProperty);

            Assert.Equal("bin\\Store", project.Value.GetPropertyValue("OutputPath"));
            Assert.Equal("bin\\Store", handler.PropertyValue("OutputPath", ConfigurationPropertiesHandler.PropertyStore.BuildProperty));
            // Build properties are not mirrored into the flavor store, and writing them does not
            // dirty the flavor fragment.
            Assert.Equal(string.Empty, handler.PropertyValue("OutputPath"));
            Assert.False(handler.IsFlavorPropertiesDirty);
        }

        [Fact]
        public void DefaultBuildPropertyStoreSendsOneArgumentCallsToTheProject()
        {
            Lazy<Project> project;
            ConfigurationPropertiesHandler handler = FlavorHandler(out project);
            // The default store decides where the overloads without a store argument read and
            // write.
            handler.DefaultPropertyStore = ConfigurationPropertiesHandler.PropertyStore.BuildProperty;

            handler.Persist("StoreName", "Main");

            Assert.Equal("Main", project.Value.GetPropertyValue("StoreName"));
            Assert.Equal("Main", handler.PropertyValue("StoreName"));
            // Under this default, the flavor store stays empty.
            Assert.Equal(string.Empty, handler.PropertyValue("StoreName", ConfigurationPropertiesHandler.PropertyStore.FlavorProperty));
        }
    }
}
