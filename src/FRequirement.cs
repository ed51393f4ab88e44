using System;
using System.Xml;
using BXP;

/// <summary>
/// A condition on T (the player's stats) read from a "Require" element. The manager picks the
/// subclass from the element, Init gives its defaults, LoadXml its attributes; subclasses chain
/// each virtual to the base and test the data in EvaluateCore.
/// </summary>
public abstract class FRequirement<T>
{
    /// <summary>
    /// Builds the requirement the element asks for through the manager, which must be an
    /// IRequirementManager of T. Null when there is no manager, the type is unknown or the
    /// element does not load.
    /// </summary>
    public static FRequirement<T> CreateFromXml(XmlElement element, T manager)
    {
        IRequirementManager<T> requirementManager = manager as IRequirementManager<T>;
        if (element == null || requirementManager == null)
        {
            FLog.UnityError("FRequirement.CreateFromXml needs an element and a requirement manager.");
            return null;
        }

        FRequirement<T> requirement = requirementManager.AllocateRequirementForXmlElement(element);
        if (requirement == null)
        {
            return null;
        }

        requirement.Init();
        return requirement.LoadXml(element) ? requirement : null;
    }

    /// <summary>
    /// True when the requirement is met; an ERROR counts as not met.
    /// </summary>
    public bool Evaluate(T data)
    {
        return EvaluateCore(data) == EvaluateReturnCode.SUCCESS;
    }

    /// <summary>
    /// Sets the defaults the XML may override.
    /// </summary>
    public virtual void Init()
    {
    }

    public virtual bool DeepCopy(FRequirement<T> otherRequirement)
    {
        return otherRequirement != null;
    }

    public abstract FRequirement<T> CreateDeepCopy();

    public virtual bool LoadXml(XmlElement root)
    {
        return root != null;
    }

    /// <summary>
    /// Writes the state LoadInternal reads back, in the same order.
    /// </summary>
    public virtual void SaveInternal(FSavegameWriter writer)
    {
    }

    public virtual void LoadInternal(FSavegameReader reader)
    {
    }

    protected virtual EvaluateReturnCode EvaluateCore(T data)
    {
        return EvaluateReturnCode.SUCCESS;
    }

    /// <summary>
    /// Compares value with compareValue, or for Between with compareValue to compareValue2.
    /// </summary>
    protected EvaluateReturnCode EvaluateCount(int value, MathOperator op, int compareValue, int compareValue2)
    {
        bool passed;
        switch (op)
        {
            case MathOperator.Equal:        passed = value == compareValue; break;
            case MathOperator.NotEqual:     passed = value != compareValue; break;
            case MathOperator.Less:         passed = value < compareValue; break;
            case MathOperator.LessEqual:    passed = value <= compareValue; break;
            case MathOperator.Greater:      passed = value > compareValue; break;
            case MathOperator.GreaterEqual: passed = value >= compareValue; break;
            case MathOperator.Between:      passed = value >= compareValue && value <= compareValue2; break;
            default:                        return EvaluateReturnCode.ERROR;
        }
        return passed ? EvaluateReturnCode.SUCCESS : EvaluateReturnCode.FAILURE;
    }

    /// <summary>
    /// Reads an operator name (any case) or symbol; false for empty or unknown text.
    /// </summary>
    protected bool GetMathOperator(string text, out MathOperator op)
    {
        op = MathOperator.Equal;
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        switch (text.Trim())
        {
            case "==": op = MathOperator.Equal; return true;
            case "!=": op = MathOperator.NotEqual; return true;
            case "<":  op = MathOperator.Less; return true;
            case "<=": op = MathOperator.LessEqual; return true;
            case ">":  op = MathOperator.Greater; return true;
            case ">=": op = MathOperator.GreaterEqual; return true;
        }

        int number;
        if (int.TryParse(text, out number))
        {
            return false;
        }
        return Enum.TryParse(text.Trim(), true, out op);
    }
}
