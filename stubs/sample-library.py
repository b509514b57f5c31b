#!/usr/bin/env python3
"""Stand-in for a Mac user's Library: lays out, under the HOME given, what Outlook for Mac and Apple
Mail would have left there, in the layout the agent reads (facts: shared FORMATS.md).

Outlook: one profile ("Main Profile") with its database and two account data files, one existing
signature, and Outlook's preferences naming one Hx account. Apple Mail: an accounts database with
mail accounts (archived addresses), a signatures folder with the user's own signature and
AccountsMap.plist (no AllSignatures.plist: the agent starts it), and Mail's preferences.

usage: sample-library.py HOME
"""
import os, plistlib, sqlite3, struct, sys, uuid, zlib

home = sys.argv[1]
library = os.path.join(home, "Library")


def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as file:
        file.write(data)


def header(type_code):
    """Eight u32 values beginning 0x00000DD0, the reversed four-letter type code, four more bytes."""
    return struct.pack("<8I", 0xDD0, *([0] * 7)) + type_code + b"\0\0\0\0"


def records(properties):
    """Property records: 'porP', value length, CRC-32 of the value, tag, value, one zero byte."""
    return b"".join(b"porP" + struct.pack("<iIi", len(value), zlib.crc32(value), tag) + value + b"\0"
                    for tag, value in sorted(properties.items()))


# ---- Outlook for Mac ----
profile = os.path.join(library, "Group Containers", "UBF8T346G9.Office", "Outlook", "Outlook 15 Profiles", "Main Profile")
data = os.path.join(profile, "Data")
os.makedirs(os.path.join(profile, "roamcache", "MetadataFiles"), exist_ok=True)
os.makedirs(data, exist_ok=True)
database = sqlite3.connect(os.path.join(data, "Outlook.sqlite"))
database.executescript("""
CREATE TABLE IF NOT EXISTS Signatures (Record_RecordID INTEGER PRIMARY KEY AUTOINCREMENT, PathToDataFile TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS Signatures_OwnedBlocks (Record_RecordID INTEGER, BlockID BLOB, BlockTag INTEGER);
CREATE TABLE IF NOT EXISTS Blocks (BlockID BLOB, BlockTag INTEGER, PathToDataFile TEXT);
CREATE TABLE IF NOT EXISTS AccountsMail (Record_RecordID INTEGER PRIMARY KEY AUTOINCREMENT, PathToDataFile TEXT,
    Account_Name TEXT, Account_EmailAddress TEXT, Account_ServerType INTEGER);
CREATE TABLE IF NOT EXISTS AccountsExchange (Record_RecordID INTEGER PRIMARY KEY AUTOINCREMENT, PathToDataFile TEXT,
    Account_Name TEXT, Account_EmailAddress TEXT);
""")
for table, name, address in (("AccountsMail", "Alice", "alice@example.com"), ("AccountsExchange", "Bob", "bob@example.com")):
    relative = "Mail Accounts/0/%s.olk15MailAccount" % str(uuid.uuid4()).upper()
    columns = "PathToDataFile, Account_Name, Account_EmailAddress" + (", Account_ServerType" if table == "AccountsMail" else "")
    values = (relative.replace(" ", "%20"), name, address) + ((1,) if table == "AccountsMail" else ())
    record_id = database.execute("INSERT INTO %s (%s) VALUES (%s)" % (table, columns, ",".join("?" * len(values))), values).lastrowid
    write(os.path.join(data, relative), header(b"lMcA") + records({
        0x03000000: struct.pack("<i", record_id),
        0x1F000139: name.encode("utf-16-le"),
        0x20000014: struct.pack("<q", 1),
        0x20000015: b"",
    }))
own = "Signatures/0/%s.olk15Signature" % str(uuid.uuid4()).upper()
write(os.path.join(data, own), header(b"CRiS") + records({0x1F000139: "My own".encode("utf-16-le")}))
database.execute("INSERT INTO Signatures (PathToDataFile) VALUES (?)", (own,))
database.commit()
database.close()
write(os.path.join(profile, "ProfilePreferences.plist"), plistlib.dumps({"ProfileName": "Main Profile"}))
write(os.path.join(library, "Containers", "com.microsoft.Outlook", "Data", "Library", "Preferences", "com.microsoft.Outlook.plist"),
      plistlib.dumps({"HxAccounts": ["hx@example.com_ActiveSyncExchange_HxS"], "AutomaticallyDownloadExternalContent": 1},
                     fmt=plistlib.FMT_BINARY))

# ---- Apple Mail ----
def archived(value):
    return plistlib.dumps({"$archiver": "NSKeyedArchiver", "$version": 100000, "$top": {"root": plistlib.UID(1)},
                           "$objects": ["$null", value]}, fmt=plistlib.FMT_BINARY)


os.makedirs(os.path.join(library, "Accounts"), exist_ok=True)
accounts = sqlite3.connect(os.path.join(library, "Accounts", "Accounts4.sqlite"))
accounts.executescript("""
CREATE TABLE IF NOT EXISTS ZACCOUNTTYPE (Z_PK INTEGER PRIMARY KEY, ZIDENTIFIER TEXT);
CREATE TABLE IF NOT EXISTS ZACCOUNT (Z_PK INTEGER PRIMARY KEY, ZACCOUNTTYPE INTEGER, ZPARENTACCOUNT INTEGER,
    ZIDENTIFIER TEXT, ZUSERNAME TEXT, ZACCOUNTDESCRIPTION TEXT);
CREATE TABLE IF NOT EXISTS ZACCOUNTPROPERTY (Z_PK INTEGER PRIMARY KEY, ZOWNER INTEGER, ZKEY TEXT, ZVALUE BLOB);
""")
accounts.executemany("INSERT INTO ZACCOUNTTYPE (Z_PK, ZIDENTIFIER) VALUES (?, ?)",
                     [(1, "com.apple.account.IMAP"), (2, "com.apple.account.SMTP"), (3, "com.apple.account.Exchange")])
for pk, account_type, address in ((1, 1, "alice@example.com"), (2, 3, "bob@example.com"), (3, 1, "carol@other.org"),
                                  (4, 2, "smtp.example.com")):
    accounts.execute("INSERT INTO ZACCOUNT (Z_PK, ZACCOUNTTYPE, ZIDENTIFIER, ZUSERNAME, ZACCOUNTDESCRIPTION) VALUES (?, ?, ?, ?, ?)",
                     (pk, account_type, str(uuid.uuid4()).upper(), address.split("@")[0], address))
    if account_type != 2:
        accounts.execute("INSERT INTO ZACCOUNTPROPERTY (ZOWNER, ZKEY, ZVALUE) VALUES (?, 'IdentityEmailAddress', ?)",
                         (pk, archived(address)))
accounts.commit()
accounts.close()

signatures = os.path.join(library, "Mail", "V10", "MailData", "Signatures")
own_id = str(uuid.uuid4()).upper()
write(os.path.join(signatures, own_id + ".mailsignature"),
      b"Content-Type: text/html; charset=utf-8\r\nMime-Version: 1.0 (Mac OS X Mail 16.0)\r\n\r\n<div>Sent from my Mac</div>\r\n")
write(os.path.join(signatures, "AccountsMap.plist"), plistlib.dumps({}))
write(os.path.join(library, "Containers", "com.apple.mail", "Data", "Library", "Preferences", "com.apple.mail.plist"),
      plistlib.dumps({"SignaturePlacedAboveQuotedText": False, "SignaturesSelected": {}}, fmt=plistlib.FMT_BINARY))
print("Sample library laid out under", library)
