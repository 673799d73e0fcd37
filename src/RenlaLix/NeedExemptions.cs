/*
 * Three lists of def name strings for bodies, races and hediffs, each empty by default.
 */
using System.Collections.Generic;

namespace RenlaLix;

public class NeedExemptions
{
    public List<string> BodyDefs = new List<string>();

    public List<string> RaceDefs = new List<string>();

    public List<string> Hediffs = new List<string>();
}
