/*
 * Holds a persona record as string properties and exposes id, username and Guid accessors. IsEmpty
 * compares the id with the string form of Guid.Empty, which the static constructor computes once.
 */
using System;

public class FPersona
{
    static protected string Empty;

    static FPersona()
    {
        var lGuidEmpty = System.Guid.Empty;
        Empty = lGuidEmpty.ToString();
    }

    public string PersonaId
    {
        get
        {
            return personaId;
        }
    }

    public string Username
    {
        get
        {
            return name;
        }
    }

    public string personaId { get; set; }
    public string profileId { get; set; }
    public string providerId { get; set; }
    public string providerTypeId { get; set; }
    public string name { get; set; }
    public string avatarUrl { get; set; }
    public string createDate { get; set; }

    public System.Guid GetGuid()
    {
        // Throws if personaId is not in a Guid format.
        return new Guid(personaId);
    }

    public bool IsEmpty()
    {
        return personaId == Empty;
    }
}
