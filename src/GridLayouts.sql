-- The table of DatabaseLayoutProvider (its table name is given to the provider). Its INSERT and
-- GetItemsList rely on this column order.
CREATE TABLE GridLayouts (
	id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
	dataSourceID NVARCHAR(255) NOT NULL,
	userID NVARCHAR(255) NOT NULL,
	layoutName NVARCHAR(255) NOT NULL,
	layout NVARCHAR(MAX) NULL
)
