<%@ Application Codebehind="Global.ascx.cs" Inherits="ZenleNo.WebApiApplication" Language="C#" %>
