-- DB_S-Tracker: the tables and columns that STMiddleBoxLabel reads and writes.
-- Packing2's rows come from the unit-box packing step; this program only reads them and
-- sets Packing2_spare2 to the middle-box lot number once a box is packed.
CREATE DATABASE [DB_S-Tracker];
GO
USE [DB_S-Tracker];
GO
CREATE TABLE Packing2 (
    Packing2_QUAVILOR_SN nvarchar(14),
    Packing2_SKU nvarchar(50),
    Packing2_Model nvarchar(50),
    Packing2_spare2 nvarchar(20) NULL
);
GO
CREATE TABLE Packing3 (
    Packing3_Maker nvarchar(50),
    Packing3_Operator nvarchar(8),
    Packing3_Production_Date nvarchar(30),
    Packing3_Middle_Quantity nvarchar(3),
    Packing3_SKU nvarchar(50),
    Packing3_QUAVILOR_LOT nvarchar(10),
    Packing3_Packing_Count nvarchar(10),
    Packing3_QUAVILOR_LOT_Count nvarchar(20),
    Packing3_QRcode nvarchar(500),
    Packing3_Scan nvarchar(10),
    Packing3_Result nvarchar(10)
);
GO
