namespace ExManagement {
  /// <summary>
  ///   一个强类型的资源类，用于查找本地化的字符串等。
  /// </summary>
  // 此类是由 StronglyTypedResourceBuilder
  // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
  // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
  // (以 /str 作为命令选项)，或重新生成 VS 项目。
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  internal class ExMessage {
    /// <summary>
    /// Cached per generated class and created on first use.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ExMessage() {
    }
    
    /// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
      get {
        // There is no lock, so concurrent first calls may each build a manager. The last
        // assignment is kept.
        if (object.ReferenceEquals(resourceMan, null)) {
          // The base name must match the embedded resource name, namespace plus class, or lookups
          // fail.
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ExManagement.ExMessage", typeof(ExMessage).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }
    
    /// <summary>
    ///   使用此强类型资源类，为所有资源查找
    ///   重写当前线程的 CurrentUICulture 属性。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
      // While this is null, lookups follow the current thread's UI culture.
      get {
        return resourceCulture;
      }
      // Setting this changes the culture for every lookup through this class.
      set {
        resourceCulture = value;
      }
    }
    
    /// <summary>
    ///   查找类似 类型 为{0}\n异常描述: {1}\n异常位置: {2}\n出错时间: {3}\n 的本地化字符串。
    /// </summary>
    internal static string ExInfo1 {
      get {
        // The text is a format string with four placeholders, {0} to {3}.
        return ResourceManager.GetString("ExInfo1", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 ExHandlerConfig应包含有效的LogHandle的类型 的本地化字符串。
    /// </summary>
    internal static string ExInfo2 {
      get {
        return ResourceManager.GetString("ExInfo2", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 ExHandlerConfig应包含有效的ExHandle的类型 的本地化字符串。
    /// </summary>
    internal static string ExInfo3 {
      get {
        return ResourceManager.GetString("ExInfo3", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 未知错误，请与系统开发人员联系~~ 的本地化字符串。
    /// </summary>
    internal static string ExInfo4 {
      // Same key as in ExResource. Which class answers depends on the caller.
      get {
        return ResourceManager.GetString("ExInfo4", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 异常节的属性格式错误 的本地化字符串。
    /// </summary>
    internal static string ExInfo5 {
      get {
        return ResourceManager.GetString("ExInfo5", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 异常配置文件中存在无效的元素标记 的本地化字符串。
    /// </summary>
    internal static string ExInfo6 {
      get {
        return ResourceManager.GetString("ExInfo6", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 异常节位置 的本地化字符串。
    /// </summary>
    internal static string ExInfo7 {
      get {
        return ResourceManager.GetString("ExInfo7", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 异常编号 的本地化字符串。
    /// </summary>
    internal static string ExInfo8 {
      get {
        return ResourceManager.GetString("ExInfo8", resourceCulture);
      }
    }
    
    /// <summary>
    ///   查找类似 本程序执行期间出现异常~~详细信息请与管理员联系 的本地化字符串。
    /// </summary>
    internal static string ExInfo9 {
      get {
        return ResourceManager.GetString("ExInfo9", resourceCulture);
      }
    }
  }
}
