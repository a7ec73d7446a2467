namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class choosePlayerNameTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class collectResourceTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// buildingId welches die Ressource produziert
        /// </summary>
        public int buildingId;
        
        /// <remarks/>
        public bool buildingIdSpecified;
        
        /// <summary>
        /// Liste der Rezepte, die in von "buildingId" sein müssen, kommasepariert
        /// </summary>
        public string recipeIds;
        
        /// <summary>
        /// resourceId welche eingesammelt werden soll, muss als Rezeptprodukt vorhanden sein
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class donateResourceTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// resource which has to be donated for the quest to be completed
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class earnResourceTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// resourceId which should be earned
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class fulfillContractsTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kann man aktuell nicht benutzen, es müssen immer normale contracts sein
        /// </summary>
        public int farmId;
        
        /// <remarks/>
        public bool farmIdSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class haveBuildingTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// buildingId welches das Gebäude ist, was man unbedingt haben muss
        /// </summary>
        public int buildingId;
        
        /// <remarks/>
        public bool buildingIdSpecified;
        
        /// <summary>
        /// Upgrade Stufe, die man erreicht haben muss
        /// </summary>
        public int stage;
        
        /// <remarks/>
        public bool stageSpecified;
        
        /// <summary>
        /// Anzahl an Gebäuden des Typen,die man haben muss. Nur gegen Shoplagerbestand, nicht gegen aktiv Platzierte.
        /// </summary>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
        
        /// <remarks/>
        public shopCategoryType shopCategory;
        
        /// <remarks/>
        public bool shopCategorySpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class haveExpansionTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kann man aktuell nicht benutzen, es müssen immer normale contracts sein
        /// </summary>
        public int farmId;
        
        /// <remarks/>
        public bool farmIdSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class reachPlayerLevelTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kann man aktuell nicht benutzen, es müssen immer normale contracts sein
        /// </summary>
        public int farmId;
        
        /// <remarks/>
        public bool farmIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class haveHappinessTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kann man aktuell nicht benutzen, es müssen immer normale contracts sein
        /// </summary>
        public int farmId;
        
        /// <remarks/>
        public bool farmIdSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class joinCoopTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class sellResourceTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// resource which should be sold for the quest to be completed
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class spendResourceTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// resource which has to be used for production
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class startProductionTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// buildingId welches die Ressource produziert. Entweder building oder outsideBuilding pflegen
        /// </summary>
        public int buildingId;
        
        /// <remarks/>
        public bool buildingIdSpecified;
        
        /// <summary>
        /// outsideBuildingId welches die Ressource produziert. Entweder building oder outsideBuilding pflegen!
        /// </summary>
        public int outsideBuildingId;
        
        /// <remarks/>
        public bool outsideBuildingIdSpecified;
        
        /// <summary>
        /// Liste der Rezepte welche von der "buildingId"/"outsideBuildingId" produziert werden können, kommasepariert
        /// </summary>
        public string recipeIds;
        
        /// <summary>
        /// resource welche produziert werden soll, muss in Rezeptprodukt vorhanden sein
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class useHumusTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// Liste der Rezepte für die Humuscontainer, kommasepariert
        /// </summary>
        public string recipeIds;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class makePaymentTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class buyImprovementTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// outsideBuildingId, dessen level-up gebraucht wird
        /// </summary>
        public int outsideBuildingId;
        
        /// <remarks/>
        public bool outsideBuildingIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class useOutskirtTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// outsideBuildingId, das im Outskirt benutzt werden soll
        /// </summary>
        public int outsideBuildingId;
        
        /// <remarks/>
        public bool outsideBuildingIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class inviteFriendsTaskType {
        
        /// <summary>
        /// Reihenfolge der Aufgaben in der Quest
        /// </summary>
        public int index;
        
        /// <remarks/>
        public bool indexSpecified;
        
        /// <summary>
        /// Kosten, um diese Aufgabe zu überspringen (Premium)
        /// </summary>
        public int skipCost;
        
        /// <remarks/>
        public bool skipCostSpecified;
        
        /// <summary>
        /// outsideBuildingId, das im Outskirt benutzt werden soll
        /// </summary>
        public int outsideBuildingId;
        
        /// <remarks/>
        public bool outsideBuildingIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
        
        /// <remarks/>
        public bool noShowMe;
        
        /// <remarks/>
        public bool noShowMeSpecified;
        
        /// <summary>
        /// loca key for the short description of the task
        /// </summary>
        public string locaKey;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class questTasksType {
        
        /// <remarks/>
        public choosePlayerNameTaskType[] choosePlayerName;
        
        /// <remarks/>
        public collectResourceTaskType[] collectResource;
        
        /// <remarks/>
        public donateResourceTaskType[] donateResource;
        
        /// <remarks/>
        public earnResourceTaskType[] earnResource;
        
        /// <remarks/>
        public fulfillContractsTaskType[] fulfillContract;
        
        /// <remarks/>
        public haveBuildingTaskType[] haveBuilding;
        
        /// <remarks/>
        public haveExpansionTaskType[] haveExpansion;
        
        /// <remarks/>
        public reachPlayerLevelTaskType[] reachPlayerLevel;
        
        /// <remarks/>
        public haveHappinessTaskType[] haveHappiness;
        
        /// <remarks/>
        public joinCoopTaskType[] joinCoop;
        
        /// <remarks/>
        public sellResourceTaskType[] sellResource;
        
        /// <remarks/>
        public spendResourceTaskType[] spendResource;
        
        /// <remarks/>
        public startProductionTaskType[] startProduction;
        
        /// <remarks/>
        public useHumusTaskType[] useHumus;
        
        /// <remarks/>
        public makePaymentTaskType[] makePayment;
        
        /// <remarks/>
        public buyImprovementTaskType[] buyImprovement;
        
        /// <remarks/>
        public useOutskirtTaskType[] useOutskirt;
        
        /// <remarks/>
        public inviteFriendsTaskType[] inviteFriends;
    }
}
