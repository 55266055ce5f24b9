/*
 * Runs the configuration handler from the command line the way a host would. It loads a flavor
 * fragment, writes each NAME=VALUE argument into both the flavor store and the build-property
 * store, then prints the saved fragment and reads every value back from both stores. The project
 * file is opened only when a build property is first touched.
 */
using System;
using Microsoft.Build.Evaluation;
using Melreza.WebStore.Extensibility.Common;

namespace Melreza.WebStore.Extensibility.Common.Example
{
    // Does the caller's part that Visual Studio plays: hands in the project, loads and saves the flavor fragment.
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Both the project file and the fragment are required, while NAME=VALUE pairs are
            // optional.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PROJECT_FILE FRAGMENT NAME=VALUE...");
                return 2;
            }

            Console.WriteLine("Project factory: " + GuidList.guidMelreza_ProjectFactory);
            foreach (MelrezaReferences.AssemblyReference reference in MelrezaReferences.AllReferences)
            {
                Console.WriteLine("Reference: " + reference.ReferenceName);
            }

            string projectFile = args[0];
            // Wrapping the project in Lazy defers loading the file until a build-property call
            // needs it.
            ConfigurationPropertiesHandler handler = new ConfigurationPropertiesHandler(new Lazy<Project>(() => new Project(projectFile)));
            handler.LoadFlavorProperties(args[1]);

            for (int i = 2; i < args.Length; i++)
            {
                // A limit of 2 splits only at the first '=', so "Path=a=b" gives name "Path" and
                // value "a=b".
                string[] pair = args[i].Split('=', 2);
                handler.Persist(pair[0], pair[1]);
                handler.Persist(pair[0], pair[1], ConfigurationPropertiesHandler.PropertyStore.BuildProperty);
            }

            // Checked before saving, this shows whether the writes above changed any flavor value.
            Console.WriteLine("IsFlavorPropertiesDirty: " + handler.IsFlavorPropertiesDirty);
            string fragment;
            // Passing true clears the dirty flag once the fragment is produced, as the tests
            // confirm.
            handler.SaveFlavorProperties(out fragment, true);
            Console.WriteLine("Fragment:");
            Console.WriteLine(fragment);

            for (int i = 2; i < args.Length; i++)
            {
                string name = args[i].Split('=', 2)[0];
                Console.WriteLine(name + ": flavor=" + handler.PropertyValue(name)
                                  + " build=" + handler.PropertyValue(name, ConfigurationPropertiesHandler.PropertyStore.BuildProperty));
            }
            return 0;
        }
    }
}
