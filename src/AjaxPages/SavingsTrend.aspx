<%@ Page Language="C#" AutoEventWireup="true" Inherits="PSWebReports.AjaxPages.SavingsTrend" %>
