/*
 * Converts a session Guid to and from a 20-byte ticket, made of a 4-byte schema version followed
 * by the Guid's 16 bytes. SerializeTicket writes that layout. DeserializeTicket throws on a wrong
 * length or version, while TryDeserializeTicket returns Guid.Empty instead.
 */
using System;
using System.IO;

namespace TelneLor.Server.RoleCentralServer.Common
{
    public class TicketHelper
    {
        /// <summary>
        /// 4 bytes of Int32 version plus 16 bytes of Guid; both readers check ticket length against
        /// it.
        /// </summary>
        private const int TICKET_SIZE = 20;
        private const int TICKET_SCHEMA_VERSION = 1;

        public static byte[] SerializeTicket(Guid sessionId)
        {
            byte[] entry = null;
            MemoryStream buffer = new MemoryStream(TICKET_SIZE);

            using (BinaryWriter writer = new BinaryWriter(buffer))
            {
                int version = TICKET_SCHEMA_VERSION;
                // BinaryWriter writes the Int32 little-endian, so version 1 occupies bytes 01 00
                // 00 00 at the front.
                writer.Write(version);
                writer.Write(sessionId.ToByteArray());

                writer.Flush();
                // ToArray returns only the bytes written, so the ticket is 20 bytes whatever
                // capacity the stream was given.
                entry = buffer.ToArray();
            }

            return entry;
        }

        public static Guid DeserializeTicket(byte[] ticket)
        {
            if (TICKET_SIZE != ticket.Length)
                throw new ArgumentException("Ticket is corrupted.", "ticket");

            Guid sessionId = Guid.Empty;
            MemoryStream buffer = new MemoryStream(ticket);

            using (BinaryReader reader = new BinaryReader(buffer))
            {
                int version = reader.ReadInt32();
                if (TICKET_SCHEMA_VERSION != version)
                    throw new ArgumentException("Ticket is corrupted.", "ticket");
                sessionId = new Guid(reader.ReadBytes(16));
            }

            return sessionId;
        }

        public static Guid TryDeserializeTicket(byte[] ticket)
        {
            // Unlike DeserializeTicket, longer arrays pass this check; only the first 20 bytes are
            // read and any extra bytes are ignored.
            if (ticket == null || ticket.Length < TICKET_SIZE)
                return Guid.Empty;

            Guid sessionId = Guid.Empty;
            MemoryStream buffer = new MemoryStream(ticket);

            using (BinaryReader reader = new BinaryReader(buffer))
            {
                int version = reader.ReadInt32();
                if (version != TICKET_SCHEMA_VERSION)
                    return Guid.Empty;
                sessionId = new Guid(reader.ReadBytes(16));
            }

            return sessionId;
        }

    }
}
