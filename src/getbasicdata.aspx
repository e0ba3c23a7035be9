<%@ Page Language="C#" CodeBehind="getbasicdata.aspx.cs" Inherits="getBasicData" %>
