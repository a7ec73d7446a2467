/*
 * Tags a method with one or more cheat categories, read through reflection by
 * CheatCategoryRegistry.
 */
using System;

namespace PELSALIA.AoK {
    public class CheatCategoryAttribute : System.Attribute {
        public CheatCategoryAttribute(params CheatCategory[] categories) {
            Categories = categories;
        }

        public CheatCategory[] Categories { get; }
    }
}
