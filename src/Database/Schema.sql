create table tblServers (
    ServerID smallint identity(1,1) not null primary key,
    ServerName nvarchar(256) not null,
    ServerOSSerialNumber nvarchar(256) not null
)
GO
create table tblConfiguration (
    ConfigName nvarchar(256) not null,
    ConfigValue varbinary(max) null,
    ConfigValue2 nvarchar(max) null,
    ConfigOwner nvarchar(512) null,
    ServerID smallint not null
)
GO
create procedure sp_SetConfigSetting
    @ConfigName nvarchar(256),
    @ConfigValue2 nvarchar(max),
    @ServerID smallint
as
begin
    if exists (select * from tblConfiguration where ConfigName = @ConfigName and ServerID = @ServerID)
        update tblConfiguration set ConfigValue2 = @ConfigValue2 where ConfigName = @ConfigName and ServerID = @ServerID
    else
        insert tblConfiguration (ConfigName, ConfigValue2, ServerID) values (@ConfigName, @ConfigValue2, @ServerID)
end
GO
