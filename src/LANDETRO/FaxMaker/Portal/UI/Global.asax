<%@ Application Codebehind="Global.asax.cs" Inherits="LANDETRO.FaxMaker.Portal.UI.MvcApplication" Language="C#" %>
