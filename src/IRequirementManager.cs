using System.Xml;

/// <summary>
/// Builds the requirement a "Require" element asks for, chosen by its Type attribute; null when
/// the type is unknown.
/// </summary>
public interface IRequirementManager<T>
{
    FRequirement<T> AllocateRequirementForXmlElement(XmlElement element);
}
