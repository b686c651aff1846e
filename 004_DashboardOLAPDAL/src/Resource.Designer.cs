namespace Dashboard.OLAP.DAL {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dashboard.OLAP.DAL.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на (SELECT {[Measures].[Full Debitore],
        ///[Measures].[AverageFullDebitore],
        ///[Measures].[Owed Debitore],
        ///[Measures].[AverageOwedDebitore],
        ///[Measures].[PercentOwedDebitore],
        ///[Measures].[AveragePercentOwedDebitore],
        ///[Measures].[KoefDebitore] ,
        ///[Measures].[AverageKoefDebitore],
        ///[Measures].[Owed Debitore More8 Days]} ON COLUMNS ,{[Dates].[Date].[Date].Members}
        ///   *
        ///   FILTER(
        ///      (
        ///      [Dates].[Date].CURRENTMEMBER
        ///      ) ,
        ///       (
        ///      [Measures].[Full Debitore]
        ///      ) &gt; 0
        ///      ) ON ROWS FROM (
        ///   SELECT {[Measures].[Full Debitore],
        ///[Measures].[AverageFullDebitore],
        ///[Measures].[Owed Debitore],
        ///[Measures].[AverageOwedDebitore],
        ///[Measures].[PercentOwedDebitore],
        ///[Measures].[AveragePercentOwedDebitore],
        ///[Measures].[KoefDebitor [остаток line truncated]&quot;;.
        /// </summary>
        internal static string Debitore {
            get {
                return ResourceManager.GetString("Debitore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на WITH 
        ///MEMBER [Calendar Date].[Plan Levels].[meta] AS [Calendar Date].[Plan Levels].AllMembers.(0)
        ///MEMBER [Calendar Date].[Plan Levels].[first] AS [Calendar Date].[Plan Levels].[Quarter]
        ///MEMBER [Calendar Date].[Plan Levels].[second] AS [Calendar Date].[Plan Levels].[Month]
        ///MEMBER [Measures].[Последний уровень] AS [Calendar Date].[Plan Levels].CurrentMember.Name
        ///MEMBER [Measures].[planIsExist]  AS null    
        ///MEMBER [Measures].[NoPlans] as count(
        ///  filter( 
        ///    [Aggr Planes Sales].[Manager Or Nothingness].[Id].consecutivemembers, 
        ///    [Measures].[planIsExist] = false
        ///  )
        ///
        ///  false
        ///)
        ///MEMBER [Measures].[Last Coordinator] AS [Calendar Date].[Pla [остаток line truncated]&quot;;.
        /// </summary>
        internal static string SalePlans {
            get {
                return ResourceManager.GetString("SalePlans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MEMBER [Measures].[SalePlanId] AS 
        ///   iif( [Calendar Date].[Plan Levels].CurrentMember.Name = &quot;Квартал&quot;, [Calendar Date].[Plan Levels].CurrentMember.UniqueName + &quot;.[&quot; + [Calendar Date].[Plan Levels].ParentMember.Name + &quot;].[Plan_ID_&quot;+[Aggr Planes Sales].[Cal Month Sale Plan ID].CurrentMember.Name+&quot;]&quot;,
        ///      [Calendar Date].[Plan Levels].CurrentMember.UniqueName + &quot;.[&quot; + [Calendar Date].[Plan Levels].ParentMember.Name + &quot;].[Plan_ID_&quot;+[Aggr Planes Sales].[Cal Quarter Sale Plan ID].CurrentMember.Name+&quot;]&quot; )
        ///      
        ///.
        /// </summary>
        internal static string SalePlansFirstHierarchyLevel {
            get {
                return ResourceManager.GetString("SalePlansFirstHierarchyLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на WITH 
        ///    MEMBER [Calendar Date].[Plan Levels].[meta] AS [Calendar Date].[Plan Levels].AllMembers.(0)
        ///    MEMBER [Calendar Date].[Plan Levels].[first] AS [Calendar Date].[Plan Levels].[Quarter]
        ///    MEMBER [Calendar Date].[Plan Levels].[second] AS [Calendar Date].[Plan Levels].[Month]
        ///
        ///    MEMBER [Measures].[Последний уровень] AS [Calendar Date].[Plan Levels].CurrentMember.Name
        ///    MEMBER [Measures].[planIsExist]  AS null    
        ///    MEMBER [Measures].[NoPlans] as count(
        ///      filter( 
        ///        [Aggr Planes Sales].[Manager Or Nothingness].[Id].consecutivemembers, 
        ///        [Measures].[planIsExist] = false
        ///      )
        ///
        ///      false
        ///    )
        ///
        ///    MEMBER [Me [остаток line truncated]&quot;;.
        /// </summary>
        internal static string SalePlansForManager {
            get {
                return ResourceManager.GetString("SalePlansForManager", resourceCulture);
            }
        }
    }
}
