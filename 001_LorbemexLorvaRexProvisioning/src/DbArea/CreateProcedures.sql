CREATE PROCEDURE create_user @username nvarchar(128), @password nvarchar(128) AS
BEGIN
	IF @password IS NULL
	BEGIN
		EXEC sp_grantlogin @username
		EXEC sp_grantdbaccess @username
	END
	ELSE
	BEGIN
		EXEC sp_addlogin @username, @password
		EXEC sp_adduser @username
	END
END
GO
