<%@ Application Codebehind="Global.asax.cs" Inherits="ZenleRix.Global" Language="C#" %>
