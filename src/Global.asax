<%@ Application Inherits="MemberService.Global" Language="C#" %>
