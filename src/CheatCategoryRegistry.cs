/*
 * Builds a static map from cheat category to command names by reflecting over a type's public
 * methods. Methods tagged with CheatCategoryAttribute are listed under each of their categories.
 * Untagged methods that carry CommandHandlerAttribute go under Uncategorized. Registration runs
 * only in builds that define DEBUG, because calls to a Conditional method are dropped otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Opencoding.CommandHandlerSystem;

namespace PELSALIA.AoK {
    public static class CheatCategoryRegistry {
        [Conditional("DEBUG")]
        public static void RegisterCategories(Type classType) {
            MethodInfo[] methods = classType.GetMethods();
            foreach (var methodInfo in methods) {
                // Inherited attributes are not searched, and a method with category tags is never
                // also filed as Uncategorized.
                object[] categoryAttributes = methodInfo.GetCustomAttributes(typeof(CheatCategoryAttribute), false);
                if (categoryAttributes.Length > 0) {
                    for (int i = 0; i < categoryAttributes.Length; i++) {
                        CheatCategoryAttribute categoryAttribute = categoryAttributes[i] as CheatCategoryAttribute;
                        if (categoryAttribute != null) {
                            foreach (var category in categoryAttribute.Categories) {
                                AddCommand(category, methodInfo.Name);
                            }
                        }
                    }
                }
                else {
                    object[] commandHandlerAttributes = methodInfo.GetCustomAttributes(typeof(CommandHandlerAttribute), false);
                    if (commandHandlerAttributes.Length > 0) {
                        AddCommand(CheatCategory.Uncategorized, methodInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a category's list on first use. Names are appended without a duplicate check, so
        /// registering a type twice lists its commands twice.
        /// </summary>
        static void AddCommand(CheatCategory category, string command) {
            List<string> commands;
            if (!CategoryCommandMapping.TryGetValue(category, out commands)) {
                commands = new List<string>();
                CategoryCommandMapping[category] = commands;
            }

            commands.Add(command);
        }

        static readonly Dictionary<CheatCategory, List<string>> CategoryCommandMapping = new Dictionary<CheatCategory, List<string>>();
    }
}
