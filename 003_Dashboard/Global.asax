<%@ Application Codebehind="Global.asax.cs" Inherits="Dashboard.MvcApplication" Language="C#" %>
