<%@ WebService Language="C#" Class="SpecificationService" %>
