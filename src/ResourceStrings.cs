/*
 * Turns an integer id into a string by reading an embedded resource stream, where the id XORed
 * with a constant gives the byte offset of an optional per-entry key, a flagged length word and an
 * encoded payload. GetString opens the stream lazily, reads a header that picks either one shared
 * key or per-entry keys, and mixes the state field from a check of the calling frame.
 * PayloadDecoder.Transform, an XOR with the assembly's public key token and Decompress then
 * recover the text bytes. Results are interned and cached under the lock. Once 75 entries are
 * cached, the stream and key material are released, so a later miss reopens them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class ResourceStrings
{
    /// <summary>
    /// Null until the first cache miss, and set back to null when the cache fills, so the next miss
    /// reads the header again.
    /// </summary>
    private static BinaryReader reader;
    private static byte[] sharedKey;
    /// <summary>
    /// Fixed per-entry key length used when the header selects per-entry keys; -1 means each entry
    /// stores its own length.
    /// </summary>
    private static short keyLength;
    /// <summary>
    /// Mixed during stream setup; the decoding path compares it with 1607814 and values derived
    /// from it, so any change to the setup sequence changes which branches run.
    /// </summary>
    private static int state;
    /// <summary>
    /// Null when the assembly has no token or an empty one.
    /// </summary>
    private static byte[] publicKeyToken;
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(75);

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        // The lock spans the whole lookup, including seeking, because reader, its position and the
        // key fields are shared statics.
        lock (cache)
        {
            // Loops only to follow link entries: a length of -2 replaces id and restarts with a
            // cache check for the new id.
            while (true)
            {
                string result;
                if (cache.TryGetValue(id, out result))
                {
                    return result;
                }

                if (reader == null)
                {
                    // Setup runs on the first miss, and again after a full cache has released the
                    // reader.
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    state = 1610370;
                    Stream stream = assembly.GetManifestResourceStream("\u2004\u2001\u2006\u2007\u2007\u200A\u2003\u2009\u2007");
                    int depth = 1;
                    // Skipping one frame makes frame 0 of this trace the method that called
                    // GetString; its declaring type feeds the state mixing.
                    StackTrace trace = new StackTrace(depth, false);
                    state ^= 6470 | depth;
                    depth--;
                    StackFrame frame = trace.GetFrame(depth);
                    MethodBase method = frame == null ? null : frame.GetMethod();
                    state ^= depth + 128;
                    Type callerType = (object)method == null ? null : method.DeclaringType;
                    if (frame == null)
                    {
                        state ^= 219315;
                    }
                    // A caller declared on RuntimeMethodHandle, or with no declaring type, is
                    // flagged; each outcome XORs different constants into state.
                    bool suspicious = (object)callerType == (object)typeof(RuntimeMethodHandle);
                    state ^= 160;
                    if (!suspicious)
                    {
                        suspicious = (object)callerType == null;
                        if (suspicious)
                        {
                            state ^= 219283;
                        }
                    }
                    // trace is always non-null here, so bit 32 is toggled exactly when the caller
                    // was flagged.
                    if (suspicious == (trace != null))
                    {
                        state ^= 32;
                    }
                    state ^= 6502 | (depth + 1);

                    reader = new BinaryReader(stream);
                    // A header value of zero selects per-entry keys, and the fixed length or -1
                    // follows it; any other value is the byte length of one key shared by all
                    // entries.
                    short headerLength = (short)(reader.ReadInt16() ^ 7158);
                    if (headerLength == 0)
                    {
                        keyLength = (short)(reader.ReadInt16() ^ 4850);
                    }
                    else
                    {
                        sharedKey = reader.ReadBytes(headerLength);
                    }

                    AssemblyName assemblyName;
                    // If GetName throws, the name is rebuilt from FullName so the token can still
                    // be read.
                    try
                    {
                        assemblyName = assembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(assembly.FullName);
                    }
                    publicKeyToken = assemblyName.GetPublicKeyToken();
                    if (publicKeyToken != null && publicKeyToken.Length == 0)
                    {
                        publicKeyToken = null;
                    }
                    // This final value decides the later branches: decoded text is kept only when
                    // it equals 1607814.
                    state = (state & 268435314) ^ 6788;
                }

                // Example: id 1394800177 XOR 1394800181 gives position 4.
                int position = id ^ 1394800181;
                reader.BaseStream.Position = position;
                byte[] key;
                if (sharedKey != null)
                {
                    key = sharedKey;
                }
                else
                {
                    short currentKeyLength;
                    if (keyLength == -1)
                    {
                        // A stored per-entry length is also XORed with the position, so identical
                        // bytes at different offsets give different lengths.
                        currentKeyLength = (short)(reader.ReadInt16() ^ -6856 ^ position);
                    }
                    else
                    {
                        currentKeyLength = keyLength;
                    }
                    // A stored length of zero leaves the key null.
                    key = currentKeyLength == 0 ? null : reader.ReadBytes(currentKeyLength);
                }

                // After unmasking, -2 marks a link to another id; otherwise bit 31 flags
                // single-byte characters, bit 30 flags compression, and the low 30 bits give the
                // stored byte count.
                int length = reader.ReadInt32() ^ position ^ 1301325967;
                if (length == -2)
                {
                    byte[] link = reader.ReadBytes(4);
                    // The four link bytes are reassembled with byte 1 highest, then bytes 3, 0 and
                    // 2, before the final XOR.
                    id = (link[2] | link[3] << 16 | link[0] << 8 | link[1] << 24) ^ -1301325967;
                    continue;
                }

                bool isAscii = (length & int.MinValue) != 0;
                bool isCompressed = (length & 0x40000000) != 0;
                length &= 0x3FFFFFFF;
                byte[] data = PayloadDecoder.Transform(key, reader.ReadBytes(length));

                // True when a token exists and state equals 1607814, and also when neither holds.
                if ((publicKeyToken != null) != (state != 1607814))
                {
                    for (int index = 0; index < length; index++)
                    {
                        byte tokenByte = publicKeyToken[index & 7];
                        // Rotates the token byte left by three bits, for example 0x21 becomes
                        // 0x09; index & 7 cycles through the first eight token bytes.
                        tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                        data[index] = (byte)(data[index] ^ tokenByte);
                    }
                }

                int check = state - 12;
                byte[] text;
                int textLength;
                if (!isCompressed)
                {
                    text = data;
                    textLength = length;
                }
                else
                {
                    // A compressed payload starts with the output length, built with byte 1
                    // highest, then bytes 0, 3 and 2, so Decompress starts reading at offset 4.
                    textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                    text = new byte[textLength];
                    Decompress(data, 4, text);
                }

                // Single-byte text maps each byte straight to a char; everything else, including
                // flagged text when the check fails, is read as UTF-16 little-endian.
                if (isAscii && check == 1607802)
                {
                    char[] chars = new char[textLength];
                    for (int index = 0; index < textLength; index++)
                    {
                        chars[index] = (char)text[index];
                    }
                    result = new string(chars);
                }
                else
                {
                    result = Encoding.Unicode.GetString(text, 0, text.Length);
                }

                // Worked numbers: with state 1607814, check is 1607802, whose low two bits are 2,
                // so it grows by 129 << 5 = 4128 to 1611930 and the text is kept. Any other state
                // replaces the text with a hex string built from id and length.
                check += (127 + (check & 3)) << 5;
                if (check != 1611930)
                {
                    result = ((id + length) ^ 936568 ^ (check & 1293)).ToString("X");
                }

                // The cache key is the id reached after following any links, not necessarily the
                // id passed in.
                result = string.Intern(result);
                cache.Add(id, result);
                // Reaching 75 entries releases the reader and keys but keeps the cache; the next
                // miss repeats setup and recomputes state.
                if (cache.Count == 75)
                {
                    reader.Close();
                    reader = null;
                    publicKeyToken = null;
                    sharedKey = null;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Expands a back-reference encoding: each flag byte governs the next eight items, where a set
    /// bit means a two-byte copy from earlier output and a clear bit means one literal byte.
    /// Returns -1 if a copy would start before the output, and 0 once target is full.
    /// </summary>
    private static int Decompress(byte[] source, int sourceIndex, byte[] target)
    {
        int targetIndex = 0;
        int flags = 0;
        // Starting at 128 makes the first shift reach 256, so a flag byte is loaded before the
        // first item.
        int flagBit = 128;
        int targetLength = target.Length;
        while (targetIndex < targetLength)
        {
            if ((flagBit <<= 1) == 256)
            {
                flagBit = 1;
                flags = source[sourceIndex++];
            }
            if ((flags & flagBit) != 0)
            {
                // The top six bits of the first byte plus 3 give the count (3 to 66), and the
                // remaining ten bits give the distance (0 to 1023). Example: bytes 0x08 0x05 copy
                // 5 bytes starting 5 bytes back.
                int count = (source[sourceIndex] >> 2) + 3;
                int distance = (source[sourceIndex] << 8 | source[sourceIndex + 1]) & 1023;
                sourceIndex += 2;
                int copyIndex = targetIndex - distance;
                if (copyIndex < 0)
                {
                    return -1;
                }
                // Copying byte by byte lets a distance shorter than the count repeat recent
                // output; the copy also stops at the end of target.
                while (--count >= 0 && targetIndex < targetLength)
                {
                    target[targetIndex++] = target[copyIndex++];
                }
            }
            else
            {
                target[targetIndex++] = source[sourceIndex++];
            }
        }
        return 0;
    }
}
