namespace BelraVio
{
    // Values that the legacy rule import (023 OmegaWebApi) stores in the rules' int settings.
    // The *_if_condition values are those of DrareVel.TextCondition, as the Marshal (170) reads them back.

    public enum WindowsEventLogIfConditionType
    {
        IfIsType = DrareVel.TextCondition.MATCH,
        IfIsNotType = DrareVel.TextCondition.NOT_MATCH,
        IfContainsType = DrareVel.TextCondition.CONTAINS,
        IfDoesNotContainType = DrareVel.TextCondition.NOT_CONTAIN,
        IfContainsRegExprType = DrareVel.TextCondition.REGEX_MATCH,
        IfDoesNotContainRegExprType = DrareVel.TextCondition.REGEX_NOT_MATCH,
        IfIsSignedType = 10,
        IfIsNotSignedType = 11
    }

    public enum FileAlertIfConditionType
    {
        IfIsType = DrareVel.TextCondition.MATCH,
        IfIsNotType = DrareVel.TextCondition.NOT_MATCH,
        IfContainsType = DrareVel.TextCondition.CONTAINS,
        IfDoesNotContainType = DrareVel.TextCondition.NOT_CONTAIN,
        IfContainsRegExprType = DrareVel.TextCondition.REGEX_MATCH,
        IfDoesNotContainRegExprType = DrareVel.TextCondition.REGEX_NOT_MATCH
    }

    // filter_option of a Windows event log rule: 0 the basic fields, 1 the advanced filter (Marshal.cs)
    public enum FilterByType
    {
        FilterByBasic = 0,
        FilterByAdvanced = 1
    }

    // how a file log rule's path is matched
    public enum ATFileSearchMethod
    {
        ATFileSearchWild = 0,
        ATFileSearchExact = 1,
        ATFileSearchRegExpr = 2
    }

    // how often the text must occur
    public enum TextCountType
    {
        TextCountAnyTimes = 0,
        TextCountMoreThan = 1,
        TextCountFewerThan = 2
    }
}
