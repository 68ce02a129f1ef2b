-- The serial numbers of printed barcodes (Forms.D_WeighingRecord.GetPrintBarcode, GetHostBarcode): one row per barcode key and date text.
CREATE TABLE t_SYS_BarcodeSerialNumber (
    BarcodeType nvarchar(200) NOT NULL,
    HeadTime nvarchar(20) NOT NULL,
    SerialNumber int NOT NULL,
    PRIMARY KEY (BarcodeType, HeadTime)
)
