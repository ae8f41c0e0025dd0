/*
 * Implements the client side of the security service over one connection, which is created at
 * logon and closed at dispose. ConnectAsync chooses a logon path from the user ID, opens the
 * connection through the injected factory, sends a logon request and fills SecurityId, UserId and
 * the property table from the reply. Every later operation needs that connection. Each call builds
 * a MessageRequest whose first field is an opcode string, sends it and reads the reply fields in
 * the order the server writes them. Failures usually fetch the server status through
 * GetStatusAsync and wrap it in a TssException, and Dispose logs off before closing the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Velletec.TSS.Client.Abstractions;
using Velletec.TSS.Client.Entities;
using Velletec.TSS.Client.Extensions;
using Velletec.TSS.Client.MessageProtocol;

namespace Velletec.TSS.Client;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

/// <summary>
/// Holds one connection and at most one active role object, and is not re-entrant. Connect must
/// finish before the other calls, and role activation replaces the previous role in place.
/// </summary>
internal class SecurityService : ISecurityService
{
    /// <summary>
    /// Used when the caller passes a port of zero or less, so a tssPort of -3 or 0 becomes 2100.
    /// Any positive value is kept unchecked.
    /// </summary>
    private const Int32 DefaultTssPort = 2100;

    private readonly IConnectionFactory _connectionFactory;
    /// <summary>
    /// Sent only in the token request. The four-argument constructor passes a fixed value here.
    /// </summary>
    private readonly String             _domainId;
    /// <summary>
    /// The machine name, read once at construction and appended as the last field of the logon,
    /// password, lookup and token requests.
    /// </summary>
    private readonly String             _localHostName;
    /// <summary>
    /// Key/value pairs from logon replies, merged by ReadProperties and also writable through
    /// SetProperty. Later logons overwrite matching keys but never clear old ones.
    /// </summary>
    private readonly IDictionary<String, String> _properties;

    /// <summary>
    /// Null until a connect path creates it and again after Dispose. AssertConnection and the
    /// explicit null checks guard all use of it except in GetLogItemsAsync.
    /// </summary>
    private IConnection        _connection;
    /// <summary>
    /// The role object set by ActivateRoleAsync. It holds a server pointer and is disposed when
    /// another role replaces it.
    /// </summary>
    private ISecurityObject    _role;

    /// <summary>
    /// Forwards to the main constructor with a fixed domain ID. That ID is used only later, in
    /// CreateTokenAsync.
    /// </summary>
    public SecurityService
    (
        IConnectionFactory connectionFactory,
        String             tssHost,
        Int32              tssPort,
        String             tssDomain
    ) : this ( connectionFactory, "DummyDomain", tssHost, tssPort, tssDomain ) { }

    /// <summary>
    /// Validates everything up front, so a bad configuration fails here rather than at connect
    /// time. No connection is opened, and only the port is corrected instead of rejected.
    /// </summary>
    public SecurityService
    (
        IConnectionFactory connectionFactory,
        String             domainId,
        String             tssHost,
        Int32              tssPort,
        String             tssDomain
    )
    {
        this._connectionFactory = connectionFactory ?? throw new ArgumentNullException( nameof( connectionFactory ) );

        if( String.IsNullOrEmpty( domainId ) )
        {
            throw new ArgumentException( "The domain ID cannot be null or empty.", nameof( domainId ) );
        }

        this._domainId = domainId;

        if( String.IsNullOrEmpty( tssHost ) )
        {
            throw new ArgumentException( "TSS host cannot be null or empty.", nameof( tssHost ) );
        }

        this.HostName  = tssHost;

        if( tssPort <= 0 )
        {
            tssPort = DefaultTssPort;
        }

        this.Port      = tssPort;

        if( String.IsNullOrEmpty( tssDomain ) )
        {
            throw new ArgumentException( "TSS domain cannot be null or empty.", nameof( tssDomain ) );
        }

        this.TssDomain = tssDomain ;
        // Empty until a logon reply supplies the real ID. Requests that send UserId before logon
        // carry an empty field.
        this.UserId = String.Empty;

        this._properties     = new Dictionary<String, String>();
        this._localHostName = IPGlobalProperties.GetIPGlobalProperties().HostName;
    }

    #region ISecurityService implementation

    public   String         TssDomain { get; }

    public   String         HostName { get; }
    public   Int32          Port { get; }

    public   String         UserId { get; private set; }

    /// <summary>
    /// Throws instead of returning null when no role is active, so callers must run
    /// ActivateRoleAsync first. A failed activation or Dispose also leaves it unset.
    /// </summary>
    public   ISecurityObject Role
    {
        get
        {
            if( this._role == null )
            {
                throw new ApplicationException( "Role is null. Did you connect with @SecurityId." );
            }

            return this._role;
        }
    }

    /// <summary>
    /// Replaced from the reply of either connect path, and never cleared by Dispose.
    /// </summary>
    public   SecurityId     SecurityId { get; private set; }

    /// <summary>
    /// Returns null for an unknown key instead of throwing. A null key makes the dictionary throw.
    /// </summary>
    public   String         GetProperty( String key )
    {
        this._properties.TryGetValue( key, out var result );
        return result;
    }

    /// <summary>
    /// Null or empty keys are rejected. A null value is stored as is, and an existing key is
    /// overwritten.
    /// </summary>
    public   void           SetProperty( String key, String value )
    {
        if( String.IsNullOrEmpty( key ) )
        {
            throw new ArgumentException( "The key cannot be null or empty.", nameof( key ) );
        }

        this._properties[key] = value;
    }

    /// <summary>
    /// Never throws, unlike the other calls. Without a connection, or when the exchange fails, it
    /// returns a Status describing the problem, so error paths can call it safely while building a
    /// TssException.
    /// </summary>
    public async System.Threading.Tasks.Task<Status> GetStatusAsync()
    {
        if( this._connection == null )
        {
            return new Status( StatusCode.InternalError, "Not connected to TSS." );
        }

        var request = new MessageRequest().AppendLengthString( "8" ); // getStatus

        try
        {
            var response   = await this._connection.SendSimpleRequestAsync( request );
            // The reply carries the text before the numeric code, so the text must be read first
            // even though the Status constructor takes the code first.
            var statusInfo = response.ReadLengthString();

            return new Status( response.ReadInt32(), statusInfo );
        }
        catch( Exception ex )
        {
            // Any exception is reported as code 0 with its message rather than rethrown.
            return new Status( 0, ex.Message );
        }
    }

    public async System.Threading.Tasks.Task ConnectAsync( String userId, String password )
    {
        if( String.IsNullOrEmpty( userId ) )
        {
            throw new ArgumentException( "The user ID cannot be null or empty.", nameof( userId ) );
        }

        switch( userId )
        {
            case "@CurrentLogon":
                await ConnectCurrentLogonAsync();
                break;

            case "@SecurityId":
                // The password string is parsed by the SecurityId constructor, so it must be in
                // whatever form that constructor accepts.
                await ConnectSecurityIdAsync( new SecurityId( password ) );
                break;

            default:
                await ConnectUserPasswordAsync( userId, password );
                break;
        }
    }

    /// <summary>
    /// Replaces the active role by disposing the old one first, so if opening or logging into the
    /// new role fails, no role is active afterward. The new role is opened as a security object,
    /// and its pointer goes into the login-role request. It becomes _role only on Succeeded.
    /// </summary>
    public async System.Threading.Tasks.Task ActivateRoleAsync( String role )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( role ) )
        {
            throw new ArgumentException( "The role cannot be null or empty.", nameof( role ) );
        }

        // close the previous role if any
        if( this._role != null )
        {
            this._role.Dispose();
            this._role = null;
        }

        // open role
        var roleObject = await this.OpenObjectAsync( role, SecurityObjectType.Role, OpenAttribute.Default );
        // Starts as Failed, so an exception from the send or the read before assignment still
        // makes the finally block dispose the opened role.
        var result  = TssResult.Failed;

        try
        {
            var request = new MessageRequest().AppendLengthString( "21" ).AppendUInt32( roleObject.Pointer ); // login role
            var response = await this._connection.SendSimpleRequestAsync( request );

            result = response.ReadTssResult();

            if( result == TssResult.Succeeded )
            {
                this._role = roleObject;
            }
            else
            {
                // The status is fetched while the role object is still open, because the finally
                // block runs only after this throw expression has been evaluated.
                throw new TssException( await this.GetStatusAsync() );
            }
        }
        finally 
        {
            if( result != TssResult.Succeeded )
            {
                roleObject.Dispose();
            }
        }
    }

    /// <summary>
    /// Sends the ID and the integer value of the object type, then lets HandleObjectResponse turn
    /// the returned pointer into a SecurityObject or throw TssOpenException. The caller owns the
    /// returned object and must dispose it.
    /// </summary>
    public async System.Threading.Tasks.Task<ISecurityObject> CreateObjectAsync( String id, SecurityObjectType type )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( id ) )
        {
            throw new ArgumentException( "The ID cannot be null or empty.", nameof( id ) );
        }

        var request  = new MessageRequest().AppendLengthString( "20" ).AppendLengthString( id ).AppendInt32( (Int32) type ); // createObject
        var response = await this._connection.SendSimpleRequestAsync( request );

        return await this.HandleObjectResponse( id, type, response );
    }

    /// <summary>
    /// Same exchange as CreateObjectAsync, with the combined integer value of the OpenAttribute
    /// flags as a fourth field. ActivateRoleAsync, DeleteObjectAsync and IsObjectAsync all go
    /// through here.
    /// </summary>
    public async System.Threading.Tasks.Task<ISecurityObject> OpenObjectAsync( String id, SecurityObjectType type, OpenAttribute attribute )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( id ) )
        {
            throw new ArgumentException( "The ID cannot be null or empty.", nameof( id ) );
        }

        var request  = new MessageRequest().AppendLengthString( "3" ).AppendLengthString( id ).AppendInt32( (Int32) type ).AppendInt32( (Int32) attribute ); // openObject
        var response = await this._connection.SendSimpleRequestAsync( request );

        return await this.HandleObjectResponse( id, type, response );
    }

    /// <summary>
    /// Opens the object with a fixed flag set to get its pointer, then sends the delete request
    /// with that pointer and the delete flags. The method returns true only when the reply is
    /// exactly Succeeded.
    /// </summary>
    public async System.Threading.Tasks.Task<Boolean> DeleteObjectAsync( String id, SecurityObjectType type, DeleteAttribute attribute )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( id ) )
        {
            throw new ArgumentException( "The ID cannot be null or empty.", nameof( id ) );
        }

        var succeeded = false;
        // A failed open throws TssOpenException from here instead of producing a false result.
        var obj = await this.OpenObjectAsync( id, type, OpenAttribute.CreateIfUnknown | OpenAttribute.UpdateFlags | OpenAttribute.DeleteProtection | OpenAttribute.Object );

        try
        {
            var request = new MessageRequest().AppendLengthString( "10" ).AppendUInt32( obj.Pointer ).AppendInt32( (Int32) attribute );
            var response = await this._connection.SendSimpleRequestAsync( request );
            var result = response.ReadTssResult();

            // SucceededWithInfo counts as failure in this method.
            succeeded = result == TssResult.Succeeded;
        }
        finally
        {
            // On a failed result or an exception from the send, the opened object is disposed
            // before the method returns false or rethrows.
            if( !succeeded )
            {
                obj.Dispose();
            }
        }
        return succeeded;
    }

    /// <summary>
    /// The four role-data queries share one wire layout: opcode, element count, each ID as a
    /// length-prefixed string, then 1 or 0 for the visibility flag. The reply is a single string,
    /// returned unparsed.
    /// </summary>
    public async System.Threading.Tasks.Task<String> GetEdlevoDataRolesWithGroupsAsync( IEnumerable<String> roleIds, Boolean onlyVisibleFunctions )
    {
        this.AssertConnection();

        // Materialized once, so the count sent matches the strings that follow. A null sequence
        // becomes an empty list and sends a count of 0 with no names.
        roleIds = ( roleIds ?? Enumerable.Empty<String>() ).ToList();

        var request  = new MessageRequest().AppendLengthString( "45" ).AppendInt32( roleIds.Count() ); // getEdlevoDataRolesWithGroups
        foreach( var roleId in roleIds )
        {
            request.AppendLengthString( roleId );
        }

        request.AppendInt32( onlyVisibleFunctions ? 1 : 0 );

        var response   = await this._connection.SendSimpleRequestAsync( request );
        
        return response.ReadLengthString();
    }

    /// <summary>
    /// Same layout as the method above, with function IDs in place of role IDs.
    /// </summary>
    public async System.Threading.Tasks.Task<String> GetEdlevoDataRolesWithGroupsFromUrlsAsync( IEnumerable<String> functionIds, Boolean onlyVisibleFunctions )
    {
        this.AssertConnection();

        functionIds = ( functionIds ?? Enumerable.Empty<String>() ).ToList();

        var request  = new MessageRequest().AppendLengthString( "47" ).AppendInt32( functionIds.Count() ); // getEdlevoDataRolesWithGroupsFromUrls
        foreach( var roleId in functionIds )
        {
            request.AppendLengthString( roleId );
        }

        request.AppendInt32( onlyVisibleFunctions ? 1 : 0 );

        var response   = await this._connection.SendSimpleRequestAsync( request );
        
        return response.ReadLengthString();    
    }

    /// <summary>
    /// Same layout as the first role-data query, under its own opcode.
    /// </summary>
    public async System.Threading.Tasks.Task<String> GetEdlevoDataRolesAsync( IEnumerable<String> roleIds, Boolean onlyVisibleFunctions )
    {
        this.AssertConnection();

        roleIds = ( roleIds ?? Enumerable.Empty<String>() ).ToList();

        var request  = new MessageRequest().AppendLengthString( "48" ).AppendInt32( roleIds.Count() ); // getEdlevoDataRoles
        foreach( var roleId in roleIds )
        {
            request.AppendLengthString( roleId );
        }

        request.AppendInt32( onlyVisibleFunctions ? 1 : 0 );

        var response   = await this._connection.SendSimpleRequestAsync( request );
        
        return response.ReadLengthString();      
    }

    /// <summary>
    /// Same layout as the previous query, with function IDs as the input list.
    /// </summary>
    public async System.Threading.Tasks.Task<String> GetEdlevoDataRolesFromUrlsAsync( IEnumerable<String> functionIds, Boolean onlyVisibleFunctions )
    {
        this.AssertConnection();

        functionIds = ( functionIds ?? Enumerable.Empty<String>() ).ToList();

        var request  = new MessageRequest().AppendLengthString( "49" ).AppendInt32( functionIds.Count() ); // getEdlevoDataRolesFromUrls
        foreach( var roleId in functionIds )
        {
            request.AppendLengthString( roleId );
        }

        request.AppendInt32( onlyVisibleFunctions ? 1 : 0 );

        var response   = await this._connection.SendSimpleRequestAsync( request );
        
        return response.ReadLengthString();
    }

    /// <summary>
    /// Pages through the log from logTime, requesting 50 entries per request at the running index.
    /// Each record is six fields followed by a result. The first non-Succeeded result ends both
    /// loops, and its record is dropped.
    /// </summary>
    public async System.Threading.Tasks.Task<IEnumerable<ILogItem>> GetLogItemsAsync( String logTime )
    {
        var logItems = new List<ILogItem>();

        var index  = 0;
        var found  = TssResult.Succeeded;

        // The outer loop sends another request only when a page ran out of data while every record
        // so far succeeded. For example, a page of three good records then end of data raises
        // index by 3 and asks again.
        while( found == TssResult.Succeeded )
        {
            var request  = new MessageRequest().AppendLengthString( "19" ).AppendLengthString( logTime ).AppendInt32( index ).AppendInt32( 50 ); // getLog
            var response = await this._connection.SendSimpleRequestAsync( request );

            do
            {
                var typeText = response.ReadLengthString();
                var idText   = response.ReadLengthString();
                var userId   = response.ReadLengthString();
                // logTime is overwritten by each record, so the next page request carries the time
                // of the last record read together with the updated index.
                logTime     = response.ReadLengthString();

                var message = response.ReadLengthString();
                var type    = response.ReadInt32();

                found = response.ReadTssResult();

                if( found == TssResult.Succeeded )
                {
                    index++;
                    var logItem = new LogItem( typeText, idText, userId, logTime, message, type );
                    logItems.Add( logItem );
                }
            } while( found == TssResult.Succeeded && ! response.EndOfData );
        }
        return logItems;
    }

    /// <summary>
    /// Checks the connection inline but throws the same exception type as AssertConnection. Any
    /// result other than Succeeded, including SucceededWithInfo, is treated as failure.
    /// </summary>
    public async System.Threading.Tasks.Task WriteLogAsync( String text, Int32 type )
    {
        if( this._connection == null )
        {
            throw new TssException( "not connected to TSS" );
        }

        var request  = new MessageRequest().AppendLengthString( "9" ).AppendLengthString( text ).AppendInt32( type ); // writeLog
        var response = await this._connection.SendSimpleRequestAsync( request );

        if( response.ReadTssResult() != TssResult.Succeeded )
        {
            throw new TssException( await this.GetStatusAsync() );
        }
    }

    /// <summary>
    /// Sends the time string that identifies the entry and uses the same strict Succeeded check as
    /// WriteLogAsync.
    /// </summary>
    public async System.Threading.Tasks.Task DeleteLogAsync( String logTime )
    {
        if( this._connection == null )
        {
            throw new TssException( "not connected to TSS" );
        }

        var request  = new MessageRequest().AppendLengthString( "18" ).AppendLengthString( logTime ); // deleteLogItem
        var response = await this._connection.SendSimpleRequestAsync( request );

        if( response.ReadTssResult() != TssResult.Succeeded )
        {
            throw new TssException( await this.GetStatusAsync() );
        }
    }

    /// <summary>
    /// Tests existence by opening the object with the Invalid attribute and disposing it at once. A
    /// TssOpenException yields false, while any other exception, such as a missing connection,
    /// propagates.
    /// </summary>
    public async System.Threading.Tasks.Task<Boolean> IsObjectAsync( String id, SecurityObjectType type )
    {
        if( String.IsNullOrEmpty( id ) )
        {
            throw new ArgumentException( "The ID cannot be null or empty.", nameof( id ) );
        }

        try
        {
            using( await this.OpenObjectAsync( id, type, OpenAttribute.Invalid ) )
            {
                return true;
            }
        }
        catch( TssOpenException ) { }

        return false;
    }

    /// <summary>
    /// Checks the password against the logged-on UserId. A null password is sent as an empty
    /// string, and both success codes count as valid.
    /// </summary>
    public async System.Threading.Tasks.Task<Boolean> VerifyPasswordAsync( String password )
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "32" ).AppendLengthString( this.UserId ).AppendLengthString( password ?? String.Empty ).AppendLengthString( this._localHostName ); // verifyPassword
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        return result == TssResult.Succeeded || result == TssResult.SucceededWithInfo;
    }

    /// <summary>
    /// Sends the user ID, old and new passwords and the host name. Null passwords become empty
    /// strings, and either success code returns true.
    /// </summary>
    public async System.Threading.Tasks.Task<Boolean> SetPasswordAsync( String oldPassword, String newPassword )
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "33" ).AppendLengthString( this.UserId ).AppendLengthString( oldPassword ?? String.Empty ).AppendLengthString( newPassword ?? String.Empty ).AppendLengthString( this._localHostName ); // setPassword
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        return result == TssResult.Succeeded || result == TssResult.SucceededWithInfo;
    }

    /// <summary>
    /// Sends the caller's UserId along with the ID type and value. A null reply string becomes
    /// empty, so callers never receive null.
    /// </summary>
    public async System.Threading.Tasks.Task<String> LookupUserIdAsync( String idType, String id )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( id ) )
        {
            throw new ArgumentException( "The ID cannot be null or empty.", nameof( id ) );
        }

        var request = new MessageRequest().AppendLengthString( "34" ).AppendLengthString( this.UserId ).AppendLengthString( idType ?? String.Empty ).AppendLengthString( id ).AppendLengthString( this._localHostName ); // lookupUserId
        var response = await this._connection.SendSimpleRequestAsync( request );

        return response.ReadLengthString() ?? String.Empty;
    }

    /// <summary>
    /// The reply lists the type before the ID, while IdAndType takes the ID first, so the type is
    /// read into a local before the second read.
    /// </summary>
    public async System.Threading.Tasks.Task<IdAndType> LookupPersonIdAsync( String userId )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( userId ) )
        {
            throw new ArgumentException( "The user ID cannot be null or empty.", nameof( userId ) );
        }

        var request  = new MessageRequest().AppendLengthString( "36" ).AppendLengthString( this.UserId ).AppendLengthString( userId ).AppendLengthString( this._localHostName ); // lookupPrivatePersonId
        var response = await this._connection.SendSimpleRequestAsync( request );

        var idType = response.ReadLengthString();

        return new IdAndType( response.ReadLengthString(), idType );
    }

    /// <summary>
    /// Encodes the properties into one string, with null treated as empty, and sends them with the
    /// user, domain ID, client, scope and lifetime. An empty or null reply is treated as failure,
    /// and the server status is thrown.
    /// </summary>
    public async System.Threading.Tasks.Task<String> CreateTokenAsync( String clientId, String scope, TimeSpan lifetime, IDictionary<String, String> properties )
    {
        this.AssertConnection();

        var propertiesString = ( properties ?? new Dictionary<String, String>() ).EncodeToString();
        // The lifetime is sent as whole seconds truncated toward zero, so 90.9 seconds sends 90.
        // Spans longer than Int32.MaxValue seconds do not fit the field.
        var request  = new MessageRequest().AppendLengthString( "35" ).AppendLengthString( this.UserId ).AppendLengthString( this._domainId ).AppendLengthString( clientId ?? String.Empty ).AppendLengthString( scope ?? String.Empty ).AppendInt32( (Int32) lifetime.TotalSeconds ).AppendLengthString( propertiesString ).AppendLengthString( this._localHostName ); // createToken
        var response = await this._connection.SendSimpleRequestAsync( request );
        
        var result   = response.ReadLengthString();

        if( String.IsNullOrEmpty( result ) )
        {
            throw new TssException( await this.GetStatusAsync() );
        }

        return result;
    }

    /// <summary>
    /// Same encoding and empty-reply rule as CreateTokenAsync. The returned string is handed back
    /// unparsed.
    /// </summary>
    public async System.Threading.Tasks.Task<String> CreateIdentityAsync( String userId, IDictionary<String, String> properties )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( userId ) )
        {
            throw new ArgumentException( "The user ID cannot be null or empty.", nameof( userId ) );
        }

        var propertiesString = ( properties ?? new Dictionary<String, String>() ).EncodeToString();
        var request  = new MessageRequest().AppendLengthString( "37" ).AppendLengthString( userId ).AppendLengthString( propertiesString ); // createIdentity
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadLengthString();

        if( String.IsNullOrEmpty( result ) )
        {
            throw new TssException( await this.GetStatusAsync() );
        }

        return result;
    }

    /// <summary>
    /// The result code is read but ignored, so a refused removal does not throw. Only argument
    /// checks, a missing connection and exceptions from the exchange itself surface.
    /// </summary>
    public async System.Threading.Tasks.Task RemoveIdentityAsync( String identityKey )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( identityKey ) )
        {
            throw new ArgumentException( "The identity key cannot be null or empty.", nameof( identityKey ) );
        }

        var request = new MessageRequest().AppendLengthString( "39" ).AppendLengthString( identityKey ); // deleteIdentity
        var response = await this._connection.SendSimpleRequestAsync( request );

        var _        = response.ReadTssResult();
    }

    /// <summary>
    /// Same empty-reply rule as CreateIdentityAsync, applied to the string returned for the given
    /// identity key.
    /// </summary>
    public async System.Threading.Tasks.Task<String> CreateArtifactAsync( String identityKey )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( identityKey ) )
        {
            throw new ArgumentException( "The identity key cannot be null or empty.", nameof( identityKey ) );
        }

        var request  = new MessageRequest().AppendLengthString( "38" ).AppendLengthString( identityKey ); // createArtifact
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadLengthString();

        if( String.IsNullOrEmpty( result ) )
        {
            throw new TssException( await this.GetStatusAsync() );
        }

        return result;
    }

    /// <summary>
    /// Sends three filter blocks, each holding the object type value, a count and the names. A null
    /// filter becomes an empty block with count 0 rather than being left out, so the block count is
    /// always 3. The reply is a count followed by that many strings.
    /// </summary>
    public async System.Threading.Tasks.Task<IEnumerable<String>> GetLifecareDataAsync( String userId, IEnumerable<String> groupsFilter, IEnumerable<String> rolesFilter, IEnumerable<String> urlsFilter )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( userId ) )
        {
            throw new ArgumentException( "The user ID cannot be null or empty.", nameof( userId ) );
        }

        var filters = new Dictionary<SecurityObjectType, IEnumerable<String>>
        {
            { SecurityObjectType.Group, groupsFilter ?? Enumerable.Empty<String>() },
            { SecurityObjectType.Role, rolesFilter ?? Enumerable.Empty<String>() },
            { SecurityObjectType.URL, urlsFilter ?? Enumerable.Empty<String>() }
        };

        var request = new MessageRequest().AppendLengthString( "42" ).AppendLengthString( userId ).AppendInt32( filters.Count );

        foreach( var filter in filters )
        {
            request.AppendInt32( (Int32) filter.Key );
            // For example, a group filter of "a" and "b" writes the Group value, 2, "a", "b", and
            // a null URL filter writes the URL value and 0.
            request.AppendInt32( filter.Value.Count() );

            foreach( var name in filter.Value )
            {
                request.AppendLengthString( name );
            }
        }

        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = new List<String>();
        var count    = response.ReadInt32();

        for( var i = 0; i < count; i++ )
        {
            var item = response.ReadLengthString();
            result.Add( item );
        }

        return result;
    }

    /// <summary>
    /// One of userId and role may be null or empty, but not both, and both are still written as
    /// fields. The filter blocks and the reply layout match GetLifecareDataAsync.
    /// </summary>
    public async System.Threading.Tasks.Task<IEnumerable<String>> GetLifecareDataForRoleAsync( String userId, String role, IEnumerable<String> groupsFilter, IEnumerable<String> rolesFilter, IEnumerable<String> urlsFilter)
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( userId ) && String.IsNullOrEmpty( role ) )
        {
            throw new ArgumentException( "The user ID and role ID cannot both be null or empty." );
        }

        var filters = new Dictionary<SecurityObjectType, IEnumerable<String>>
        {
            { SecurityObjectType.Group, groupsFilter ?? Enumerable.Empty<String>() },
            { SecurityObjectType.Role, rolesFilter ?? Enumerable.Empty<String>() },
            { SecurityObjectType.URL, urlsFilter ?? Enumerable.Empty<String>() }
        };

        var request = new MessageRequest().AppendLengthString( "43" ).AppendLengthString( userId ).AppendLengthString( role ).AppendInt32( filters.Count );

        foreach( var filter in filters )
        {
            request.AppendInt32( (Int32) filter.Key );
            request.AppendInt32( filter.Value.Count() );

            foreach( var name in filter.Value )
            {
                request.AppendLengthString( name );
            }
        }

        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = new List<String>();
        var count    = response.ReadInt32();

        for( var i = 0; i < count; i++ )
        {
            var item = response.ReadLengthString();
            result.Add( item );
        }

        return result;
    }

    /// <summary>
    /// Both arguments are required. The reply is an integer, and any nonzero value means true.
    /// </summary>
    public async System.Threading.Tasks.Task<Boolean> GetLifecareAnyUrlAsync( String userId, String urlFilter )
    {
        this.AssertConnection();

        if( String.IsNullOrEmpty( userId ) )
        {
            throw new ArgumentException( "The user ID cannot be null or empty.", nameof( userId ) );
        }

        if( String.IsNullOrEmpty( urlFilter ) )
        {
            throw new ArgumentException( "The URL filter cannot be null or empty.", nameof( urlFilter ) );
        }

        var request = new MessageRequest().AppendLengthString( "44" ).AppendLengthString( userId ).AppendLengthString( urlFilter );
        var response = await this._connection.SendSimpleRequestAsync( request );
        return response.ReadInt32() != 0;
    }

    /// <summary>
    /// Returns the integer reply as a flag, with nonzero meaning true. Unlike most calls here, it
    /// never consults GetStatusAsync.
    /// </summary>
    public async System.Threading.Tasks.Task<Boolean> ResetCaches()
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "52" );
        var response = await this._connection.SendSimpleRequestAsync( request );
        return response.ReadInt32() != 0;
    }

    /// <summary>
    /// Returns the server's string. A null or empty reply becomes a TssException carrying the
    /// server status.
    /// </summary>
    public async System.Threading.Tasks.Task<String> ExportCaches()
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "53" );
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result  = response.ReadLengthString();

        if( String.IsNullOrEmpty( result ) )
        {
            throw new TssException( await this.GetStatusAsync() );
        }

        return result;
    }

    /// <summary>
    /// Only Succeeded is accepted, and any other code throws with the server status.
    /// </summary>
    public async System.Threading.Tasks.Task CompressServerAsync()
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "26" ); // compress server database
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        if( result != TssResult.Succeeded )
        {
            throw new TssException( await this.GetStatusAsync() );
        }
    }

    /// <summary>
    /// Lock and unlock share one opcode and differ only in the trailing byte, 1 here and 0 in
    /// UnlockServerAsync.
    /// </summary>
    public async System.Threading.Tasks.Task LockServerAsync()
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "25" ).AppendByte( 1 ); // lock server database
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        if( result != TssResult.Succeeded )
        {
            throw new TssException( await this.GetStatusAsync() );
        }
    }

    public async System.Threading.Tasks.Task UnlockServerAsync()
    {
        this.AssertConnection();

        var request = new MessageRequest().AppendLengthString( "25" ).AppendByte( 0 ); // unlock server database
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        if( result != TssResult.Succeeded )
        {
            throw new TssException( await this.GetStatusAsync() );
        }
    }

    #endregion

    #region IDisposable implementation

    public void Dispose()
    {
        this.Dispose( true );
        GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Returns at once when there is no connection, so repeated calls do nothing. With disposing
    /// true, it drops the role reference without disposing the role, sends a logoff and swallows
    /// any failure, then disposes the connection.
    /// </summary>
    protected virtual void Dispose( Boolean disposing )
    {
        if( this._connection == null )
        {
            return;
        }

        if( disposing )
        {
            try
            {
                this._role = null;
    
                var request = new MessageRequest().AppendLengthString( "2" ); // logoff
                // Blocks on the async call because Dispose is synchronous. The result is read but
                // not checked.
                this._connection.SendSimpleRequestAsync( request ).GetAwaiter().GetResult().ReadTssResult();
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
            {
            }
#pragma warning restore CA1031 // Do not catch general exception types
            finally
            {
                try
                {
                    this._connection?.Dispose();
                }
                finally
                {
                    // Cleared in a finally block, so even when the connection's Dispose throws,
                    // this instance counts as disconnected and a second Dispose returns early.
                    this._connection = null;
                }
            }
        }
    }

    #endregion

    #region utilities

    /// <summary>
    /// Checks only that a connection object exists, not that the logon on it succeeded.
    /// </summary>
    private void AssertConnection()
    {
        if( this._connection == null )
        {
            throw new TssException( "Not connected to TSS." );
        }
    }

    /// <summary>
    /// Throws synchronously instead of returning a task. Because ConnectAsync is async, the caller
    /// receives this as a faulted task.
    /// </summary>
    private static System.Threading.Tasks.Task ConnectCurrentLogonAsync()
    {
        throw new NotSupportedException();
    }

    private async System.Threading.Tasks.Task ConnectSecurityIdAsync( SecurityId securityId )
    {
        if( securityId == null )
        {
            throw new ArgumentNullException( nameof( securityId ) );
        }

        try
        {
            this._connection = await this._connectionFactory.CreateTssConnectionAsync( securityId.HostName, securityId.Port, "@SecurityId", securityId.ToString(), securityId.TssDomain );
        }
        catch( SocketException )
        {
            this._connection = await this._connectionFactory.CreateTssConnectionAsync( this.HostName, this.Port, "@SecurityId", securityId.ToString(), securityId.TssDomain );
        }

        var request  = new MessageRequest().AppendLengthString( "27" ).AppendLengthString( "@SecurityId" ).AppendLengthString( this._localHostName ); // connect with user id "@SecurityId"
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        // SecurityId, UserId and properties are assigned before the result check below, so a
        // rejected connect still replaces them.
        this.SecurityId = new SecurityId( response.ReadNullString() );
        this.UserId    = response.ReadLengthString();

        // The host name field is optional and is read only to move past it, so that ReadProperties
        // starts at the property count.
        if( ! response.EndOfData )
        {
            var clientHostName = response.ReadLengthString(); // not used
        }
        else
        {
            _ = String.Empty;
        }

        this.ReadProperties( response );

        if( result != TssResult.Succeeded && result != TssResult.SucceededWithInfo )
        {
            throw new TssException( await this.GetStatusAsync() );
        }
    }

    private async System.Threading.Tasks.Task ConnectUserPasswordAsync( String userId, String password )
    {
        // Assigned before the logon result is known, so after a rejected logon the connection
        // stays set and Dispose will still send a logoff.
        this._connection = await this._connectionFactory.CreateTssConnectionAsync( this.HostName, this.Port, userId, password, this.TssDomain );

        // The password goes as a null-terminated string, unlike the length-prefixed fields around
        // it.
        var request  = new MessageRequest().AppendLengthString( "1" ).AppendLengthString( userId ).AppendNullString( password ?? String.Empty ).AppendLengthString( this._localHostName ); // logon
        var response = await this._connection.SendSimpleRequestAsync( request );
        var result   = response.ReadTssResult();

        if( result != TssResult.Succeeded && result != TssResult.SucceededWithInfo )
        {
            throw new TssException( await this.GetStatusAsync() );
        }

        // Read only after a success code. On failure, nothing past the result is consumed.
        this.SecurityId = new SecurityId( response.ReadNullString() );
        this.UserId = response.ReadLengthString();

        this.ReadProperties( response );
    }

    /// <summary>
    /// Properties are optional at the end of a reply. With no data left it returns; otherwise it
    /// reads a count and that many key/value pairs, and a count of 2 reads exactly two pairs.
    /// </summary>
    private void ReadProperties( MessageResponse response )
    {
        if( response.EndOfData )
        {
            return;
        }

        var count    = response.ReadInt32();

        // A count of zero or below reads nothing, because the post-decrement test fails on the
        // first pass.
        while( count-- > 0 )
        {
            var key   = response.ReadLengthString();
            var value = response.ReadLengthString();

            // Duplicate keys, in the same reply or across logons, keep the last value read.
            this._properties[key] = value;
        }
    }

    /// <summary>
    /// The reply starts with a pointer. UInt32.MaxValue is followed by a second pointer that
    /// replaces it, and a final pointer of 0 means failure. For example, MaxValue then 17 yields an
    /// object with pointer 17, while MaxValue then 0 throws TssOpenException with the server status
    /// and the requested ID.
    /// </summary>
    private async System.Threading.Tasks.Task<ISecurityObject> HandleObjectResponse( String id, SecurityObjectType type, MessageResponse response )
    {
        var pointer = response.ReadUInt32();

        if( pointer == UInt32.MaxValue )
        {
            pointer = response.ReadUInt32();
        }

        if( pointer != 0 )
        {
            return new SecurityObject( this._connection, id, type, pointer );
        }

        throw new TssOpenException( await this.GetStatusAsync(), id );
    }

    #endregion
}
