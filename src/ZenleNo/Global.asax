<%@ Application Codebehind="Global.asax.cs" Inherits="ZenleNo.WebApiApplication" Language="C#" %>
