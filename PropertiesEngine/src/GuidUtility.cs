using System;
using System.Security.Cryptography;
using System.Text;

namespace PropertiesEngine;

/// <summary>
/// Name-based Guids (RFC 4122 version 5): the same name always gives the same Guid, so ids made
/// from a property's path stay stable across parses.
/// </summary>
public static class GuidUtility
{
    private static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");

    public static Guid Create(string name)
    {
        byte[] hash = SHA1.HashData([.. UrlNamespace.ToByteArray(true), .. Encoding.UTF8.GetBytes(name)]);
        hash[6] = (byte)((hash[6] & 0x0F) | 0x50);
        hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
        return new Guid(hash.AsSpan(0, 16), true);
    }
}
