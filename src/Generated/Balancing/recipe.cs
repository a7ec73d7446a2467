namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class productType {
        
        /// <remarks/>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
    }
    
    /// <remarks/>

    [System.Serializable()]
    public class recipeType : IBalancingID
    {
        /// <summary>
        /// unique id
        /// </summary>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <summary>
        /// display name, for example in the hover in the editor
        /// </summary>
        public string name;
        
        /// <summary>
        /// display name in the game, more descriptive than the name above
        /// </summary>
        public string visualName;
        
        /// <summary>
        /// min level required for this recipe
        /// </summary>
        public int requLevel;
        
        /// <remarks/>
        public bool requLevelSpecified;
        
        /// <summary>
        /// in this order recipes will appear in the deck
        /// </summary>
        public sbyte sortOrder;
        
        /// <remarks/>
        public bool sortOrderSpecified;
        
        /// <summary>
        /// Stack Size of the recipe instance.
        /// </summary>
        public sbyte maxStackSize;
        
        /// <remarks/>
        public bool maxStackSizeSpecified;
        
        /// <summary>
        /// if true, only submit plus one if recipe is feasible with current resources
        /// </summary>
        public bool useableIfFeasible;
        
        /// <remarks/>
        public bool useableIfFeasibleSpecified;
        
        /// <summary>
        /// time it takes to produce this recipe in seconds
        /// </summary>
        public int productionTime;
        
        /// <remarks/>
        public bool productionTimeSpecified;
        
        /// <remarks/>
        public bool ignoreProductionTime;
        
        /// <remarks/>
        public bool ignoreProductionTimeSpecified;
        
        /// <summary>
        /// factor to change the probability to drop a special if cost are used
        /// </summary>
        public int specialDropFactor;
        
        /// <remarks/>
        public bool specialDropFactorSpecified;
        
        /// <summary>
        /// factor to change the probability for a currently dedicated buff
        /// </summary>
        public double buffFactorAddition;
        
        /// <remarks/>
        public bool buffFactorAdditionSpecified;
        
        /// <remarks/>
        public bool skipProduction;
        
        /// <remarks/>
        public bool skipProductionSpecified;
        
        /// <remarks/>
        public costType[] cost;

        /// <remarks/>
        public xpType xp;

        /// <remarks/>
        public productType[] product;









        #region IBalancingID implementation
        /// <summary>
        /// Recipe key, referenced by the comma-separated recipeIds strings in tasks and building
        /// stages. Note that sortOrder and maxStackSize are sbyte, limited to -128..127; a stack
        /// size of 200, for example, does not fit. Id ignores idSpecified.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
        }
        #endregion
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class listRecipeType {
        
        /// <remarks/>
        public recipeType[] recipe;
    }
}
