<%@ Page Language="C#" AutoEventWireup="true" Inherits="PSWebReports.TopEnergySaver" %>
