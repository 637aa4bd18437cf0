-- Delivery-order interface of the e-commerce platform (ZenleRix.api.EWS)

-- Platform customers allowed to call it: customerId and app_key of the request's query
CREATE TABLE sd_edi_stock (
    AppUser nvarchar(50) NOT NULL,
    AppKey nvarchar(100) NOT NULL
);
